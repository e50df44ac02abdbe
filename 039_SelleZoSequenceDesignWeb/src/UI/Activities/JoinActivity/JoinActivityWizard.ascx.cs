/*
 * Minimal wizard for the join activity: it only hands its single-page form to the base view
 * through Wizard and keeps the base's default details page index.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Messaging;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Activities.JoinActivity
{
	public class JoinActivityWizard : ActivityWizardView
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage ActivityDetailsPage;

		public override WizardForm Wizard
		{
			get { return this.WizardForm; }
		}
	}
}
