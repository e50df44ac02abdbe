/*
 * Code-behind for a user control whose markup holds a wizard button group with only a Close
 * button. It adds no behavior.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
    public class CloseOnlyWizardButtonGroup : UserControl
    {
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButtonGroup CloseOnlyButtonGroup;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton CloseButton;
    }
}
