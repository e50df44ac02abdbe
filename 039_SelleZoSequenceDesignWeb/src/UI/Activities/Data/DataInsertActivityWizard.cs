/*
 * View for the data insert activity wizard; it exposes its wizard form, which has activity
 * details, data setting and advanced options pages, through the Wizard property.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
	public class DataInsertActivityWizard : ActivityWizardView
	{
		protected WizardForm DataInsertActivityWizardForm;
		protected WizardTemplatedPage ActivityDetailsPage;
		protected WizardTemplatedPage DataActivitySettingPage;
		protected WizardTemplatedPage AdvancedOptionsPage;

		public override WizardForm Wizard
		{
			get { return DataInsertActivityWizardForm; }
		}
	}
}
