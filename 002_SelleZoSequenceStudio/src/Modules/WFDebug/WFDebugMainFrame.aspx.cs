/*
 * Builds the debugger's main frame page for one workflow instance, hosting the toolbar, diagram
 * and properties frames. OnPreInit parses workflowInstanceId, workflowId, activityInstanceId and
 * ActivityId from the query string before the base page initializes. Page_Load writes the workflow
 * and instance identifiers into a client script block and sets the window title on the first
 * request. CreateChildControls, which OnLoad forces to run, orders the frames and points each one
 * at its page, passing the same identifiers.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text;
using SelleZo.Sequence.ComponentModel;
using System.Globalization;
using System.Linq;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public class DebuggerMainFrame : BasePages.ActivityInstancePage
    {
        private Guid activityId;

        protected HtmlHead Head1;
        protected ScriptManager PageScriptManager;
        protected SelleZo.Rad.Web.UI.RadWindowManager ModalWindowManager;
        // The frames are declared as HtmlGenericControl: Mono's System.Web has no HtmlIframe (.NET 4.5's <iframe runat="server">).
        protected HtmlGenericControl frmToolbar;
        protected HtmlGenericControl debuggerFrameset;
        protected HtmlGenericControl frmDiagram;
        protected HtmlGenericControl frmProperties;

        public Guid ActivityId
        {
            get { return activityId; }
            set { activityId = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            StringBuilder strb = new StringBuilder();
            // Only Guid and long values are written here; workflowId is emitted as a quoted
            // string, while the numeric identifiers are bare numbers.
            strb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            strb.AppendFormat("var workflowId = \"{0}\";\n\t", this.WorkflowId);
            strb.AppendFormat("var workflowInstanceId = {0};\n\t", this.WorkflowInstanceId);
            strb.AppendFormat("var activityInstanceId = {0};\n", this.ActivityInstanceId);
            strb.Append("//-->\n</script>\n");
            ClientScript.RegisterClientScriptBlock( typeof(Page), "workflowProp", strb.ToString(), false);
            // The title is set only on the first request, not on postbacks. For example, workflow
            // Order with instance 42 on host srv gives "Order #42 - Process Lab @srv".
            if (!Page.IsPostBack)
                Page.Title = string.Format("{0} #{1} - Process Lab @{2}", Workflow.Name, this.WorkflowInstanceId, Request.Url.Host);

        }

        #region Web Form Designer generated code
        protected override void OnPreInit(EventArgs e)
        {
            // All four values are required: long.Parse and the Guid constructor throw if any of
            // them is missing or malformed, so the page fails before the base page's pre-init
            // runs.
            WorkflowInstanceId = long.Parse(Request.QueryString["workflowInstanceId"]);
            WorkflowId = new Guid(Request.QueryString["workflowId"]);
            ActivityInstanceId = long.Parse(Request.QueryString["activityInstanceId"]);
            ActivityId = new Guid(Request.QueryString["ActivityId"]);
            base.OnPreInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Forces CreateChildControls to run during load, so the frame sources and frame order
            // are fixed before rendering.
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The workflow's own default UI culture decides the layout, and the current
            // globalization UI culture is used only when the workflow has none.
            CultureInfo workflowUiCulture = Workflow.DefaultUICulture;
            if (workflowUiCulture == null)
            {
                workflowUiCulture = SelleZo.Sequence.Globalization.GlobalizationInfo.Current.UICulture;
            }

            if (workflowUiCulture.TextInfo.IsRightToLeft)
            {
                // Removing both frames and adding them back puts them after any other children in
                // reversed order, properties before diagram, so properties come first for
                // right-to-left text; the column widths set below follow that order.
                debuggerFrameset.Controls.Remove(this.frmDiagram);
                debuggerFrameset.Controls.Remove(this.frmProperties);
                debuggerFrameset.Controls.Add(this.frmProperties);
                debuggerFrameset.Controls.Add(this.frmDiagram);

                debuggerFrameset.Attributes["cols"] = "230px,*";  // fix for bug 29960: Sequence Studio - debugger: workflow diagram width is minimal
            }


            // Each child page gets the identifiers it needs in its query string. The properties
            // frame starts with the empty object type, which GetProperties treats as the workflow
            // instance itself.
            frmToolbar.Attributes["src"] = string.Format("WFDebuggerToolbar.aspx?workflowId={0}&workflowInstanceId={1}", this.WorkflowId, this.WorkflowInstanceId);
            frmDiagram.Attributes["src"] = string.Format("WFDiagramDebug.aspx?workflowInstanceId={0}&workflowId={1}&amp;PageNum=100&displayMode=Diagram", this.WorkflowInstanceId, this.WorkflowId);
            frmProperties.Attributes["src"] = String.Format("GetProperties.aspx?workflowInstanceId={0}&objectId={1}&objectType=00000000-0000-0000-0000-000000000000&workflowId={1}", this.WorkflowInstanceId, this.WorkflowId);
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion


    }
}
