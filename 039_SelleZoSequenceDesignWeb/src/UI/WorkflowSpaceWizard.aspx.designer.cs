namespace SelleZo.Sequence.Design.Web.UI
{
    public partial class WorkflowSpaceWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage workflowSpaceWizard;
    }
}
