namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
	public partial class AddDataSourceWizard
	{
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;

		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WizardTemplatedPage;
	}
}
