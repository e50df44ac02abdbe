/*
 * Portal page holding a delegation grid and a change-user grid control; it overrides nothing from
 * PortalBasePage.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Views.Storage;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Delegations : PortalBasePage
    {
        protected DelegationGridControl DelegationGridControl;
        protected ChangeUserGridControl ChangeUserGridControl;
    }
}
