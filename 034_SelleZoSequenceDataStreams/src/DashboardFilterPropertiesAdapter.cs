/*
 * Base for adapters that carry a dashboard filter's settings in a Hashtable, keyed by strings the
 * subclasses define. The constructor seeds the metadata type entry. The static GetAdapter
 * overloads ask the runtime's filter component factory for the adapter that matches a metadata
 * name or a filter's type. Subclasses override GetPropertiesFromFilter and AdaptFilter to copy
 * settings out of a filter and back into it.
 */
using System;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public abstract class DashboardFilterPropertiesAdapter : IDashboardFilterPropertiesAdapter, IDashboardFilterFactoryComponent
	{
		internal DashboardFilterPropertiesAdapter()
		{
			// MetadataTypeKey and MetadataTypeDefault are virtual calls made here before any
			// subclass constructor body runs. Overrides must therefore return values that need no
			// subclass state.
			Properties = InitProperties(MetadataTypeKey, MetadataTypeDefault);
		}
		
		public static DashboardFilterPropertiesAdapter GetAdapter(string metadataTypeName, IDataStreamRuntime dataStreamRuntime)
		{
			return dataStreamRuntime.Configuration.Services.GetService<IDashboardFilterComponentFactory>().CreateAdapter(metadataTypeName);
		}

		/// <summary>
		/// Wraps the filter in a descriptor read from its DashboardFilterMetadata attribute.
		/// </summary>
		public static DashboardFilterPropertiesAdapter GetAdapter(DashboardFilter filter, IDataStreamRuntime dataStreamRuntime)
		{
			IDashboardFilterTypeDescriptor descriptor = new DashboardFilterTypeDescriptor(filter);
			return dataStreamRuntime.Configuration.Services.GetService<IDashboardFilterComponentFactory>().CreateAdapter(descriptor);
		}

		public void GetPropertiesFromAdapter(IDashboardFilterPropertiesAdapter adapter)
		{
			// Copies every entry of the other adapter, overwriting values under keys this adapter
			// already has.
			foreach (object key in adapter.Properties.Keys)
			{
				if (!Properties.ContainsKey(key))
				{
					Properties.Add(key, null);
				}
				Properties[key] = adapter.Properties[key];
			}
		}

		public virtual string MetadataTypeKey
		{
			get { return "MetadataType"; }
		}

		public abstract string MetadataTypeDefault { get; }

		public virtual string MetadataType
		{
			// Throws if the entry holds null.
			get { return Properties[MetadataTypeKey].ToString(); }
		}

		public abstract string Category { get; }

		public abstract string CategoryDisplayText { get; }

		public abstract string Title { get; }

		public virtual void GetPropertiesFromFilter(DashboardFilter filter)
		{
			var metadata = filter.GetMetadata();
			// Sets the entry from the filter's metadata name, which may differ from
			// MetadataTypeDefault.
			Properties[MetadataTypeKey] = metadata.MetaDataTypeName;
		}

		public virtual void GetPropertiesFromFilter(DashboardFilter filter, IDataStreamRuntime dataStreamRuntime)
		{}

		public virtual void AdaptFilter(DashboardFilter filter)
		{}

		public virtual void AdaptFilter(DashboardFilter filter, IDataStreamRuntime dataStreamRuntime)
		{ }
		

		public System.Collections.Hashtable Properties { get; }

		private System.Collections.Hashtable InitProperties(string metadataType, string metadataTypeDefault)
		{
			System.Collections.Hashtable properties = new System.Collections.Hashtable()
			{
				{ metadataType, metadataTypeDefault }
			};

			return properties;
		}
	}
}
