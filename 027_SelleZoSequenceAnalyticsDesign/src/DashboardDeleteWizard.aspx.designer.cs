namespace SelleZo.Sequence.Analytics.Design
{
	public partial class DashboardDeleteWizard
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm DeleteDashboardWizardForm;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage DeletePage;
	}
}
