/*
 * Limits the advanced group picker page to logged-in users by overriding the page's access check.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using WizardPage = SelleZo.Sequence.Design.Web.UI.WebControls.WizardPage;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public partial class AdvancedGroupPicker: SequencePage
    {
        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }
    }
}
