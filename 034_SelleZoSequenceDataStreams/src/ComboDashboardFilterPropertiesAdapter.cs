/*
 * Moves combo box filter settings between a ComboBoxDashboardFilter and the adapter's Properties
 * hashtable. GetPropertiesFromFilter records which kind of data source the filter has and copies
 * that source's fields. AdaptFilter reads the same keys back and gives the filter a newly built
 * source of the recorded kind. The source kind is stored under one key as a DataSourceType value,
 * with Visual as the starting entry.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	[DashboardFilterMetadata("ComboBox")]
	public sealed class ComboDashboardFilterPropertiesAdapter : DashboardFilterPropertiesAdapter
	{
		public ComboDashboardFilterPropertiesAdapter()
		{
			// The base constructor has already added the metadata type entry, so this Add uses a
			// different key and does not hit Hashtable's duplicate-key exception.
			Properties.Add(ComboDataSourceTypeKey, DataSourceType.Visual);
		}

		/// <summary>
		/// Byte-backed. Visual is 0, which is also the value a failed parse in AdaptFilter leaves
		/// behind.
		/// </summary>
		[Serializable]
		internal enum DataSourceType : byte
		{
			Visual = 0,
			Predefined = 1
		}

		public string ComboDataSourceTypeKey
		{
			get { return "ComboDataSourceType"; }
		}

		public string ComboDataSourceTextFieldKey
		{
			get { return "ComboDataSourceTextField"; }
		}

		public string ComboDataSourceValueFieldKey
		{
			get { return "ComboDataSourceValueField"; }
		}

		public string ComboVisualIdKey
		{
			get { return "ComboVisualId"; }
		}

		public string ComboItemsKey
		{
			get { return "Items"; }
		}

		public override string MetadataTypeDefault
		{
			get { return "ComboBox"; }
		}

		public override string Category
		{
			get { return "ComboBox"; }
		}

		public override string CategoryDisplayText
		{
			get { return "Combo Box"; }
		}

		public override string Title
		{
			get { return "Combo Box Filter Properties"; }
		}

		public override void GetPropertiesFromFilter(DashboardFilter filter)
		{
			// The cast throws InvalidCastException for any other filter type. A source of neither
			// known kind leaves Properties unchanged.
			var comboFilter = (ComboBoxDashboardFilter)filter;

			if (comboFilter.DataSource is VisualBasedComboBoxDashboardFilterDataSource)
			{
				Properties[ComboDataSourceTypeKey] = DataSourceType.Visual;

				var dataSource = comboFilter.DataSource as VisualBasedComboBoxDashboardFilterDataSource;
				Properties[ComboDataSourceTextFieldKey] = dataSource.TextField;
				Properties[ComboDataSourceValueFieldKey] = dataSource.ValueField;
				// Stores the referenced visual's Id, or null when the source has no reference or
				// the reference yields no visual.
				Properties[ComboVisualIdKey] = dataSource.Visual?.Visual?.Id;
			}
			else if (comboFilter.DataSource is PredefinedComboBoxDashboardFilterDataSource)
			{
				Properties[ComboDataSourceTypeKey] = DataSourceType.Predefined;

				var dataSource = comboFilter.DataSource as PredefinedComboBoxDashboardFilterDataSource;
				// Stores the source's live item collection, not a copy.
				Properties[ComboItemsKey] = dataSource.Items;
			}
		}

		public override void AdaptFilter(DashboardFilter filter)
		{
			var comboFilter = (ComboBoxDashboardFilter)filter;

			if (Properties.ContainsKey(ComboDataSourceTypeKey))
			{
				DataSourceType sourceType;
				// The stored value is turned into text first, so an enum value and strings such as
				// "Predefined" or "1" all parse. On failure sourceType stays 0, so "bogus" is
				// handled as Visual.
				Enum.TryParse<DataSourceType>(Properties[ComboDataSourceTypeKey].ToString(), out sourceType);
				if (sourceType == DataSourceType.Visual)
				{
					var dataSource = new VisualBasedComboBoxDashboardFilterDataSource();

					if (Properties.ContainsKey(ComboVisualIdKey))
					{
						Guid visualId;
						// Going through ToString lets both a stored Guid and a Guid string parse.
						// A missing or unparsable id leaves the source without a visual.
						if (Guid.TryParse(Properties[ComboVisualIdKey]?.ToString(), out visualId))
						{
							dataSource.Visual = new VisualReference(visualId);
						}
					}

					if (Properties.ContainsKey(ComboDataSourceTextFieldKey))
					{
						dataSource.TextField = Properties[ComboDataSourceTextFieldKey]?.ToString();
					}

					if (Properties.ContainsKey(ComboDataSourceValueFieldKey))
					{
						dataSource.ValueField = Properties[ComboDataSourceValueFieldKey]?.ToString() ;
					}

					comboFilter.DataSource = dataSource;
				}
				else if (sourceType == DataSourceType.Predefined)
				{
					var dataSource = new PredefinedComboBoxDashboardFilterDataSource();
					
					// Hashtable returns null for a missing key, and the as cast gives null for a
					// value of another type. In either case the new source ends up with no items.
					var items = Properties[ComboItemsKey] as IEnumerable<ComboBoxDashboardFilterItem>;
					dataSource.Items.Clear();
					if (items != null)
					{
						foreach (ComboBoxDashboardFilterItem item in items)
						{
							// Each item object is added unchanged to the new source's collection.
							dataSource.Items.Add(item);
						}
					}

					comboFilter.DataSource = dataSource;
				}
			}
		}
	}
}
