namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SharepointConnectionWizard
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm SharepointConnectionWizardForm;
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage SharepointConnectionEditorPage;
	}
}
