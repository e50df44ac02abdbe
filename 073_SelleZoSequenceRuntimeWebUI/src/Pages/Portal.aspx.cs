/*
 * Portal page combining the Inbox page's four controls with a user-instances grid, five fields in
 * all, and no page logic of its own.
 */
using SelleZo.Sequence.Flowtime.Controls;

namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    public class Portal : PortalBasePage
    {
        #region Protected Fields

        protected NewProcessControl NewProcessControl;

        protected InboxSummaryControl InboxSummaryControl;

        protected ProcessesIOwnControl ProcessesIOwnControl;

        protected UserMessagesGridControl UserMessagesGridControl;

        protected UserInstancesGridControl UserInstancesGridControl;

        #endregion
    }
}
