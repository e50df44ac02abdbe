namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public partial class WorkflowDeploymentPackageValidation
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WorkflowValidationPage;
	}
}
