namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteFilters
    {
        protected global::System.Web.UI.UpdateProgress UpdateProgress;
    }
}
