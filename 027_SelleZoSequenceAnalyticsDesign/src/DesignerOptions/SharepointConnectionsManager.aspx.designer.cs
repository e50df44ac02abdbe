namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SharepointConnectionsManager
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm SharepointConnectionWizardForm;
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage MainPage;
	}
}
