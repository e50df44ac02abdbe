namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
	public partial class SolutionConfiguration
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
	}
}
