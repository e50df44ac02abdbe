/*
 * Follows the same shape as the inbox summary: a page link and its target are passed to
 * $ft.SEQFT.ProcessesIOwn as processesIOwnPage and processesIOwnPageTarget. It renders into
 * aggregatedPanel and loads its fingerprinted script in prerender.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Queries;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views.UI;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Flowtime.Helpers;
using SelleZo.Sequence.Flowtime.Serializer;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class ProcessesIOwnControl : WidgetControl
    {
        protected Panel aggregatedPanel;

        protected override Panel ContainerPanel
        {
            get { return aggregatedPanel; }
        }

        [WidgetOption("processesIOwnPage")]
        public string ProcessesIOwnPage
        {
            // Defaults to "/OpenProcesses.aspx" until a page is set; setting that same value on a
            // fresh control raises no notification.
            get { return ViewState.Get("ProcessesIOwnPage", "/OpenProcesses.aspx"); }
            set
            {
                if (value != this.ProcessesIOwnPage)
                    NotifyPropertyChanged("ProcessesIOwnPage");

                ViewState.Set("ProcessesIOwnPage", value);
            }
        }

        [WidgetOption("processesIOwnPageTarget")]
        public string ProcessesIOwnPageTarget
        {
            // "_self" keeps the link in the current window until another target is stored.
            get { return ViewState.Get("ProcessesIOwnPageTarget", "_self"); }
            set
            {
                if (value != this.ProcessesIOwnPageTarget)
                    NotifyPropertyChanged("ProcessesIOwnPageTarget");

                ViewState.Set("ProcessesIOwnPageTarget", value);
            }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.ProcessesIOwn"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The "processesIOwnjs" key keeps the include to one script tag even if the widget
            // appears twice on a page.
            this.Page.ClientScript.RegisterClientScriptInclude("processesIOwnjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/processesIOwn.min.js"));
        }
    }
}
