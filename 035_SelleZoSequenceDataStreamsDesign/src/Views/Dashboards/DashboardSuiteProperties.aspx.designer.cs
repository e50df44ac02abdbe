namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteProperties
    {
        protected global::System.Web.UI.WebControls.PlaceHolder WizardContent;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage DashboardSuitePropertiesEditorPage;
    }
}
