namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class WorkflowInstanceVariablesPreview
	{
		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WizardTemplatedPage;
	}
}
