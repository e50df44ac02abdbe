namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public partial class SolutionVersionManagement
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
	}
}
