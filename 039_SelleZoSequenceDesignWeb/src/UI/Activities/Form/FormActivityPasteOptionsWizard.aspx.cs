/*
 * A page that declares a wizard form with one templated page for the form activity paste options.
 * Its constructor is empty, so the markup supplies everything it does.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Form
{
    public class FormActivityPasteOptionsWizard : SequencePage
    {
        #region Controls

        protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage FormActivityPasteOptionsPage;

        #endregion

        #region Constructors

        public FormActivityPasteOptionsWizard()
        {

        }

        #endregion
    }
}
