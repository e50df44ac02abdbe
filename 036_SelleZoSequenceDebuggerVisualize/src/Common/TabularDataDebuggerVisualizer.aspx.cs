/*
 * Shows a debuggee object in a grid inside a modal dialog page. A host built from the current
 * request context and this page supplies the dialog title and the object the grid binds to when it
 * asks for data. On a full load, the page title and the wizard page title take the visualizer
 * name. During an async postback, a startup script call is queued instead. The dialog options open
 * the page in an 800 by 600 resizable window.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common
{
    public partial class TabularDataDebuggerVisualizer : SequencePage, IWebDebuggerVisualizer
    {
        private WebVisualizerHost host;

        /// <summary>
        /// Creates the host on first use and reuses it for the rest of the request, so pre-render
        /// and data binding share one instance.
        /// </summary>
        private WebVisualizerHost Host
        {
            get
            {
                if (host == null)
                {
                    host = new WebVisualizerHost(Context, this);
                }

                return host;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // A partial update leaves the titles alone and queues the client-side fixGridSize call
            // to run after it.
            if (ScriptManager.GetCurrent(this).IsInAsyncPostBack)
            {
                ScriptManager.RegisterStartupScript(this, typeof(Page), "fixGridSize", "fixGridSize();", true);
            }
            else
            {
                Title = WizardForm.ActivePage.Title = Host.VisualizerName;
            }

            base.OnPreRender(e);
        }

        protected void OnGridNeedDataSource(Object sender, GridNeedDataSourceEventArgs e)
        {
            ((RadGrid)sender).DataSource = Host.DebuggeeObject;
        }

        protected void OnGridColumnCreated(object sender, GridColumnCreatedEventArgs e)
        {
            GridBoundColumn boundColumn = e.Column as GridBoundColumn;
            if (boundColumn != null)
            {
                // Encodes bound cell text, so debuggee values containing markup show as text
                // instead of being rendered.
                boundColumn.HtmlEncode = true;
            }
        }

        #region IWebDebuggerVisualizer Members

        WebDebuggerVisualizerDialogOptions IWebDebuggerVisualizer.GetModalDialogOptions(object debugeeObject)
        {
            return new TabularDataWebDebuggerVisualizerDialogOptions();
        }

        #endregion
    }

    public class TabularDataWebDebuggerVisualizerDialogOptions : WebDebuggerVisualizerDialogOptions
    {
        public TabularDataWebDebuggerVisualizerDialogOptions()
        {
            Url = "~/Debugger/Visualizers/Common/TabularDataDebuggerVisualizer.aspx";
            Width = Unit.Pixel(800);
            Height = Unit.Pixel(600);
            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;
            Resizable = true;
        }
    }
}
