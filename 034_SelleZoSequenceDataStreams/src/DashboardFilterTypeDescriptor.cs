/*
 * Gives the filter component factory a metadata name and description. These come either from a
 * filter type's DashboardFilterMetadata attribute or from a bare name.
 */
using System.Reflection;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
	internal sealed class DashboardFilterTypeDescriptor : IDashboardFilterTypeDescriptor
	{
		public DashboardFilterTypeDescriptor(DashboardFilter filter)
		{
			// The filter's runtime type must carry the attribute, because GetCustomAttribute
			// returns null otherwise.
			DashboardFilterMetadataAttribute metadata = filter.GetType().GetCustomAttribute<DashboardFilterMetadataAttribute>();
			MetadataTypeName = metadata.MetaDataTypeName;
			MetadataTypeDescription = metadata.MetaDataTypeDescription;
		}

		public DashboardFilterTypeDescriptor(string metadataTypeName)
		{
			MetadataTypeName = metadataTypeName;
			// With only a name given, the name doubles as the description.
			MetadataTypeDescription = metadataTypeName;
		}

		public string MetadataTypeName { get; private set; }

		public string MetadataTypeDescription { get; private set; }
	}
}
