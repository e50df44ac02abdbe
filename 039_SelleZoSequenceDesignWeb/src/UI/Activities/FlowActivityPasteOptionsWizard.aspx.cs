/*
 * Declares the wizard form and its template page for the flow activity paste options dialog. It
 * adds no behaviour beyond SequencePage.
 */
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    public partial class FlowActivityPasteOptionsWizard : SequencePage
    {
        protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage FlowActivityPasteOptionsPage;
    }
}
