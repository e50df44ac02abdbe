namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public partial class ImportsExplorer
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WizardTemplatedPage;
	}
}
