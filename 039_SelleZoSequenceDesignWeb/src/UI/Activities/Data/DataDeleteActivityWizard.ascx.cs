/*
 * Wizard control for the delete activity; it only hands its WizardForm, with pages for activity
 * details, target database and transaction settings, to the ActivityWizardView base.
 */
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.ActivityExtensions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Expressions;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public partial class DataDeleteActivityWizard : ActivityWizardView
    {
        public override WizardForm Wizard
        {
            get { return DeleteActivityWizrdForm; }
        }
    }
}
