namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public partial class VersionManagement
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
	}
}
