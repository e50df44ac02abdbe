/*
 * Summary widget whose only server-side settings are a page to link to and the window target for
 * that link, passed to the client widget $ft.SEQFT.InboxSummary as inboxPage and inboxPageTarget.
 * It renders into aggregatedPanel and loads the fingerprinted inbox summary script during
 * prerender.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class InboxSummaryControl : WidgetControl
    {
        protected Panel aggregatedPanel;

        protected override Panel ContainerPanel
        {
            get { return aggregatedPanel; }
        }

        [WidgetOption("inboxPage")]
        public string InboxPage
        {
            // Falls back to "/inbox.aspx" when no page has been stored.
            get { return ViewState.Get("InboxPage", "/inbox.aspx"); }
            set
            {
                if (value != this.InboxPage)
                    NotifyPropertyChanged("InboxPage");

                ViewState.Set("InboxPage", value);
            }
        }

        [WidgetOption("inboxPageTarget")]
        public string InboxPageTarget
        {
            // "_self" is the HTML target that opens the link in the same window.
            get { return ViewState.Get("InboxPageTarget", "_self"); }
            set
            {
                if (value != this.InboxPageTarget)
                    NotifyPropertyChanged("InboxPageTarget");

                ViewState.Set("InboxPageTarget", value);
            }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.InboxSummary"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterClientScriptInclude("inboxSummaryjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/inboxSummary.min.js"));
        }
    }
}
