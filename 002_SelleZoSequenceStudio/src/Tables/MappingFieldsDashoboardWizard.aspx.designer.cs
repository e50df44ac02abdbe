namespace SelleZo.Sequence.Studio.Tables
{
	public partial class MappingFieldsDashoboardWizard
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WizardTemplatedPage1;
	}
}
