/*
 * Read-only access to the dashboard that a state object holds.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IDashboardState
    {
        Dashboard Dashboard { get; }
    }
}
