namespace SelleZo.Sequence.Analytics.Design.Publishing.DesignerOptions
{
    public partial class DashboardDesignerOptionsWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
    }
}
