/*
 * Shows a debuggee XML string in an XML control on the wizard's active page and lets the user
 * download it as a file. Each handler builds its own host from the request context and page to
 * read the debuggee. Pre-render copies the string into the control before the base pre-render
 * runs. The export click replaces the response with the raw string as an attachment and ends the
 * request.
 */
using SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common
{
    public partial class XmlStringWebDebuggerVisualizer : SequencePage, IWebDebuggerVisualizer
    {

        protected override void OnPreRender(EventArgs e)
        {
            var host = new WebVisualizerHost(Context, this);
            string debuggee = host.DebuggeeObject as string;
            // A null, empty or non-string debuggee leaves the control's content untouched.
            if (!String.IsNullOrEmpty(debuggee))
            {
                var xmlOutput = WizardForm.ActivePage.FindControl<XmlControlWrapper>("XmlStringControl");
                xmlOutput.DocumentContent = debuggee;
            }

            base.OnPreRender(e);
        }

        protected void OnExportXmlButtonClick(Object sender, EventArgs e)
        {
            var host = new WebVisualizerHost(Context, this);
            string buggeeContent = host.DebuggeeObject as string;
            // Clearing first drops any buffered page output, so the download holds only the XML.
            Response.Clear();
            Response.ContentType = "text/xml";
            // A freshly generated session-style ID gives each export its own file name:
            // XmlVisualizer_, then the ID, then .xml.
            string fileName = String.Concat("XmlVisualizer_", new SessionIDManager().CreateSessionID(Context), ".xml");
            Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
            Response.Write(buggeeContent);
            // Ending the response stops the rest of the page lifecycle, so no page markup is
            // appended.
            Response.End();
        }

        #region IWebDebuggerVisualizer Members

        WebDebuggerVisualizerDialogOptions IWebDebuggerVisualizer.GetModalDialogOptions(object debugeeObject)
        {
            return new XmlStringWebDebuggerVisualizerDialogOptions();
        }

        #endregion
    }

    internal sealed class XmlStringWebDebuggerVisualizerDialogOptions : WebDebuggerVisualizerDialogOptions
    {
        public XmlStringWebDebuggerVisualizerDialogOptions()
        {
            Url = "~/Debugger/Visualizers/Common/XmlStringWebDebuggerVisualizer.aspx";
            Width = Unit.Pixel(800);
            Height = Unit.Pixel(600);
            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;
            Resizable = true;
        }
    }
}
