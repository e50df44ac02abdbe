namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
	public partial class SolutionConfigurationWizard
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;

		protected global::System.Web.UI.WebControls.PlaceHolder WizardContent;
	}
}
