namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
    public partial class DashboardDesignerOptions
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm DesignerOptionsWizardForm;
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ConnectionSettingsPage;
    }
}
