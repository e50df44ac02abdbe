/*
 * Binds a CustomDateRangeDashboardFilter through the generic DashboardFilterBinding base, passing
 * the descriptor on unchanged.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    class CustomDateRangeDashboardFilterBinding : DashboardFilterBinding<CustomDateRangeDashboardFilter>
    {
        internal CustomDateRangeDashboardFilterBinding(DashboardFilterDescriptor filterDescriptor)
            : base(filterDescriptor)
        {
        }
    }
}
