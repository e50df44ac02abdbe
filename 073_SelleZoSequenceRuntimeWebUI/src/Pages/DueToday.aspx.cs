/*
 * Portal page with a single user-messages grid field and no logic, so request handling is that of
 * PortalBasePage.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Views.Storage;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class DueToday : PortalBasePage
    {
        #region Protected Fields

        protected UserMessagesGridControl UserMessagesGridControl;

        #endregion
    }
}
