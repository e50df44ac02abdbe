/*
 * Single-method contract for storing a given dashboard's state.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IDashboardStateStore
    {
        void StoreDashboard(Dashboard dashboard);
    }
}
