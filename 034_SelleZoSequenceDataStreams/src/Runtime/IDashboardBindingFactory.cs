/*
 * Builds an IDashboardBinding from a DashboardDescriptor.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal interface IDashboardBindingFactory
    {
        IDashboardBinding CreateBinding(DashboardDescriptor dashboardDescriptor);
    }
}
