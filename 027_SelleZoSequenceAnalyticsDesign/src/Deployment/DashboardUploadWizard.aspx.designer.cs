namespace SelleZo.Sequence.Analytics.Design.Deployment
{
    public partial class DashboardImport
    {
        protected global::System.Web.UI.UpdatePanel updatePanel;
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
    }
}
