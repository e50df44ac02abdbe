namespace SelleZo.Sequence.Design.Web.UI
{
    public partial class DeleteWorkflowWizard
    {
        protected global::System.Web.UI.UpdatePanel propertiesPanel;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
    }
}
