using System;

using SelleZo.Sequence.Data;


namespace SelleZo.Sequence.Forms {
	[Serializable]
	public abstract class FilteredListField : ListField {

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether this instance is filtered.
		/// </summary>
		/// <value><c>true</c> if this instance is filtered; otherwise, <c>false</c>.</value>
		public bool IsFiltered {
			get { return Get<bool>("IsFiltered"); }
			set {
				Set("IsFiltered", value);
				// Turning the filter off also clears table relations and the filtering field, so
				// no stale filter is left behind.
				if (!value) {
					// unset relation if filter is disabled 
					DbTableDataSourceDefinition source = DataSource as DbTableDataSourceDefinition;
					if (source != null) {
						source.Relations.Clear();
					}

					FilteringField = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the filtering field.
		/// </summary>
		/// <value>The filtering field.</value>
		public FormFieldReference FilteringField {
			get { return Get<FormFieldReference>("FilteringField"); }
			set { Set("FilteringField", value); }
		}

		#endregion
	}
}
