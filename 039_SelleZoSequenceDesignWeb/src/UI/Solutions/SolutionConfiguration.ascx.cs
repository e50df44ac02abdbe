/*
 * Exposes this control's wizard form through the Wizard property that its base view declares.
 */
namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
	public partial class SolutionConfiguration : SolutionWizardView
	{
		public override global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm Wizard
		{
			get { return WizardForm; }
		}
	}
}
