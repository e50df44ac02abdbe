namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public partial class MasterWorkflowDefinitionWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
    }
}
