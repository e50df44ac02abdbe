/*
 * Wizard view for the data update activity that exposes its page's wizard form control to the base
 * class.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public partial class DataUpdateActivityWizard : ActivityWizardView
    {
        public override WizardForm Wizard
        {
            get { return UpdateActivityWizardForm; }
        }
    }
}
