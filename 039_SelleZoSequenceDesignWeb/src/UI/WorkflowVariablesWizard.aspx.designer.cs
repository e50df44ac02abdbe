namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class WorkflowVariablesWizard
	{
		protected global::System.Web.UI.UpdatePanel propertiesPanel;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WorkflowVariablesPage;
	}
}
