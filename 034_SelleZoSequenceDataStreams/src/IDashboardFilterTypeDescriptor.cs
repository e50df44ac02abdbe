/*
 * Supplies the same metadata name and description pair that DashboardFilterMetadataAttribute
 * carries.
 */
namespace SelleZo.Sequence.DataStreams
{
    internal interface IDashboardFilterTypeDescriptor
    {
        string MetadataTypeName { get; }
        string MetadataTypeDescription { get; }
    }
}
