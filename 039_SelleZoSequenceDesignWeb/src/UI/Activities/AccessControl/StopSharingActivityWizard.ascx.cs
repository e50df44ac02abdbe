/*
 * Wizard view for the stop-sharing activity; it only returns the markup's WizardForm control
 * through the Wizard property.
 */
using SelleZo.Sequence.Security.AccessControl.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
namespace SelleZo.Sequence.Design.Web.UI.Activities.AccessControl
{
    public partial class StopSharingActivityWizard : ActivityWizardView
    {
        #region Properties

        public override WizardForm Wizard => WizardForm;
        #endregion
    }
}
