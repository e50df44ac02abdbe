/*
 * Wizard for the database listener activity: it exposes its wizard form to the base view and makes
 * page index 1 the default details page.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Activities.DatabaseListener 
{
	public class DatabaseListenerActivityWizard : ActivityWizardView
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage ActivityDetailsPage;
		protected WizardTemplatedPage SourceDatabaseSettingsPage;

		public override WizardForm Wizard
		{
			get { return this.WizardForm; }
		}

		protected override int DefaultDetailsPageIndex
		{
			get { return 1; }
		}
	}
}
