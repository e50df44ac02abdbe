/*
 * Creates dashboard filters and their property adapters, each either from a metadata type name or
 * from a descriptor that carries that name with a description.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal interface IDashboardFilterComponentFactory
    {
        DashboardFilter CreateFilter(string metadataTypeName);

        DashboardFilter CreateFilter(IDashboardFilterTypeDescriptor descriptor);

        DashboardFilterPropertiesAdapter CreateAdapter(string metadataTypeName);

        DashboardFilterPropertiesAdapter CreateAdapter(IDashboardFilterTypeDescriptor descriptor);
    }
}
