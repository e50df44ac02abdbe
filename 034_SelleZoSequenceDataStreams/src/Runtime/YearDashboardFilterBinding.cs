/*
 * Binds a YearDashboardFilter by forwarding its descriptor to the generic DashboardFilterBinding
 * base unchanged.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    class YearDashboardFilterBinding : DashboardFilterBinding<YearDashboardFilter>
    {
        internal YearDashboardFilterBinding(DashboardFilterDescriptor filterDescriptor)
            : base(filterDescriptor)
        {
        }
    }
}
