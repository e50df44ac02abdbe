/*
 * Code-behind for the listener activity's wizard control; it exposes the page's WizardForm so the
 * designer host can drive the details and connection-settings pages.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.SharePoint;
using SelleZo.Sequence.Activities.SharePoint.SharePoint2007;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Localization;
using System.Web.UI.WebControls;


namespace SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener
{
    public class SharePointListenerActivityWizard : ActivityWizardView
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage ConfiguredConnectionsSettingsPage;

        /// <summary>
        /// Returns the page's declared WizardForm field, which is assigned from the markup.
        /// </summary>
        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }
    }
}
