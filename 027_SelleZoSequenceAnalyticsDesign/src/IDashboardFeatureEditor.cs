/*
 * Contract for an editor that writes its settings into a given dashboard.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IDashboardFeatureEditor
    {
        void SaveTo(Dashboard dashboard);
    }
}
