namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class WorkflowVariableSourceWizard
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
	}
}
