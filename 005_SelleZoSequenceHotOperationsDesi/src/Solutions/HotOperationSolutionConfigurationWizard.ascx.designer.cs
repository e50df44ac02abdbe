namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions
{
    public partial class HotOperationSolutionConfigurationWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
    }
}
