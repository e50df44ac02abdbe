/*
 * Portal page with only a user-messages grid field, the same shape as the DueToday, Notifications
 * and Overdue pages.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Globalization;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class MyTasks : PortalBasePage
    {
        #region Protected Fields

        protected UserMessagesGridControl UserMessagesGridControl;

        #endregion
    }
}
