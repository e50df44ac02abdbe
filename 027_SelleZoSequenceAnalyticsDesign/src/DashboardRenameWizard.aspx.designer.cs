namespace SelleZo.Sequence.Analytics.Design
{
	public partial class DashboardRenameWizard
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm RenameWizard;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage RenamePage;
	}
}
