namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public partial class RunAsListWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage RunAsPage;
    }
}
