namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class NewWorkflowWizard
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage NewWorkflowWizardPage;
	}
}
