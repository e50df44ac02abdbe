/*
 * Binds a YearAndMonthDashboardFilter by forwarding its descriptor to the generic
 * DashboardFilterBinding base, with nothing added.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    class YearAndMonthDashboardFilterBinding : DashboardFilterBinding<YearAndMonthDashboardFilter>
    {
        internal YearAndMonthDashboardFilterBinding(DashboardFilterDescriptor filterDescriptor)
            : base(filterDescriptor)
        {
        }
    }
}
