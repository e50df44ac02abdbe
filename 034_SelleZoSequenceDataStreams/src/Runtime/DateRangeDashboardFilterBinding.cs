/*
 * Binds a DateRangeDashboardFilter; construction simply forwards the descriptor to
 * DashboardFilterBinding, adding no members of its own.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.DataStreams.Utility;
    class DateRangeDashboardFilterBinding : DashboardFilterBinding<DateRangeDashboardFilter>
    {
        internal DateRangeDashboardFilterBinding(DashboardFilterDescriptor filterDescriptor)
            : base(filterDescriptor)
        {
        }       
    }
}
