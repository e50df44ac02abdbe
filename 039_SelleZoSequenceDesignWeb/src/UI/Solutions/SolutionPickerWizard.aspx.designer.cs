namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
	public partial class SolutionPickerWizard
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
	}
}
