namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteKPIListEditor
    {
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.HiddenField NewKPIField;

        protected global::System.Web.UI.WebControls.ListBox KPIList;

        protected global::System.Web.UI.WebControls.Button AddButton;

        protected global::System.Web.UI.WebControls.Button EditButton;

        protected global::System.Web.UI.WebControls.Button RemoveButton;
    }
}
