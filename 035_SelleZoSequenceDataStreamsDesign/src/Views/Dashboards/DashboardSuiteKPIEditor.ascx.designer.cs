namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteKPIEditor
    {
        protected global::System.Web.UI.WebControls.TextBox DashboardSuiteKPINameTextBox;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator DashboardSuiteKPINameRegularExpressionValidator;

        protected global::System.Web.UI.WebControls.CustomValidator CustomValidatorExistingDashboardSuiteKPIName;

        protected global::SelleZo.Rad.Web.UI.RadNumericTextBox DashboardSuiteKPIMinimumValue;

        protected global::SelleZo.Rad.Web.UI.RadGrid KPISegmentsGrid;

        protected global::System.Web.UI.WebControls.Panel AddSegmentPanel;

        protected global::SelleZo.Rad.Web.UI.RadButton AddSegment;
    }
}
