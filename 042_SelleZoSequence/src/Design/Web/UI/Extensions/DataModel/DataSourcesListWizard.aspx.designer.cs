namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public partial class DataSourcesListWizard
	{
		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage DataSourcesListPage;

		protected System.Web.UI.UpdateProgress UpdateProgress1;
	}
}
