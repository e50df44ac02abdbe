/*
 * Builds an IDashboardFilterBinding from a DashboardFilterDescriptor.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    public interface IDashboardFilterBindingFactory
    {
        IDashboardFilterBinding CreateBinding(DashboardFilterDescriptor dashboardFilterDescriptor);
    }
}
