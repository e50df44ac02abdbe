// Stand-in for Microsoft.ReportViewer.WebForms (the SQL Server Reporting Services report viewer),
// which no package registry serves for net48 and whose report server can't be had here: the viewer
// control shows its server report (ServerReport.cs) in an iframe through the server's URL access.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace Microsoft.Reporting.WebForms
{
    public enum ProcessingMode
    {
        Local,
        Remote
    }

    public enum PageCountMode
    {
        Estimate,
        Actual
    }

    /// <summary>Shows a server report; the toolbar and prompt settings are kept for the page.</summary>
    public class ReportViewer : WebControl
    {
        private static readonly object ReportRefreshEvent = new object();
        private readonly ServerReport serverReport = new ServerReport();

        public ReportViewer()
            : base(HtmlTextWriterTag.Div)
        {
            ProcessingMode = ProcessingMode.Local;
            ShowToolBar = true;
            AsyncRendering = true;
        }

        public ProcessingMode ProcessingMode { get; set; }

        public ServerReport ServerReport
        {
            get { return serverReport; }
        }

        public bool PromptAreaCollapsed { get; set; }

        public bool ShowParameterPrompts { get; set; }

        public bool ShowPromptAreaButton { get; set; }

        public bool ShowPrintButton { get; set; }

        public bool ShowRefreshButton { get; set; }

        public bool ShowZoomControl { get; set; }

        public bool ShowExportControls { get; set; }

        public bool ShowFindControls { get; set; }

        public bool ShowBackButton { get; set; }

        public bool ShowToolBar { get; set; }

        public PageCountMode PageCountMode { get; set; }

        public bool AsyncRendering { get; set; }

        public event CancelEventHandler ReportRefresh
        {
            add { Events.AddHandler(ReportRefreshEvent, value); }
            remove { Events.RemoveHandler(ReportRefreshEvent, value); }
        }

        /// <summary>Raises ReportRefresh; returns false when a handler cancelled it.</summary>
        public bool RefreshReport()
        {
            var e = new CancelEventArgs();
            var handler = (CancelEventHandler)Events[ReportRefreshEvent];
            if (handler != null)
            {
                handler(this, e);
            }
            return !e.Cancel;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (ProcessingMode == ProcessingMode.Remote && ServerReport.ReportServerUrl != null && !string.IsNullOrEmpty(ServerReport.ReportPath))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ServerReport.GetRenderUrl(ShowToolBar, ShowParameterPrompts));
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
                writer.AddAttribute("frameborder", "0");
                writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
                writer.RenderEndTag();
            }
        }
    }
}
