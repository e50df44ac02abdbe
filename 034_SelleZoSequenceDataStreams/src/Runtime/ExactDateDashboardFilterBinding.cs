/*
 * Binds an ExactDateDashboardFilter by passing its descriptor straight to the generic
 * DashboardFilterBinding base.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    class ExactDateDashboardFilterBinding : DashboardFilterBinding<ExactDateDashboardFilter>
    {
        internal ExactDateDashboardFilterBinding(DashboardFilterDescriptor filterDescriptor)
            : base(filterDescriptor)
        {
        }
    }
}
