/*
 * Wizard view for an error handler activity that only exposes its WizardForm through Wizard. It
 * adds no details page index, save logic or lifecycle handling of its own.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.WebControls;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messages;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Activities.ErrorHandler
{
    public class ErrorHandlerActivityWizard : ActivityWizardView
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;


        public override WizardForm Wizard
        {
            get
            {

                return WizardForm;
            }
        }
    }
}
