/*
 * Portal page holding four controls: a new-process control, an inbox summary, a processes-I-own
 * control and a user-messages grid. It defines no handlers, leaving behaviour to those controls
 * and PortalBasePage.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Views.Storage;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Inbox : PortalBasePage
    {
        #region Protected Fields

        protected NewProcessControl NewProcessControl;

        protected InboxSummaryControl InboxSummaryControl;

        protected ProcessesIOwnControl ProcessesIOwnControl;

        protected UserMessagesGridControl UserMessagesGridControl;
        #endregion
    }
}
