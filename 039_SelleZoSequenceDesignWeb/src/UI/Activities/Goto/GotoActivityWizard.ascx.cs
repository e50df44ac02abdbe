/*
 * Wizard view for the goto activity that exposes its WizardForm and reports page index 1, the
 * second page, as its details page.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Goto
{
    public partial class GotoActivityWizard : ActivityWizardView
    {
        public override WizardForm Wizard => WizardForm;

        protected override int DefaultDetailsPageIndex
        {
            get { return 1; }
        }
    }
}
