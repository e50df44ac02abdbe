namespace SelleZo.Sequence.UXStudio
{
    public partial class FormOptionsWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage FormDesignOptionsPage;
    }
}
