/*
 * Portal page whose one field is a user-messages grid; it adds no handlers and overrides nothing
 * from PortalBasePage.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Views.Storage;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Notifications : PortalBasePage
    {
        #region Protected Fields

        protected UserMessagesGridControl UserMessagesGridControl;

        #endregion
    }
}
