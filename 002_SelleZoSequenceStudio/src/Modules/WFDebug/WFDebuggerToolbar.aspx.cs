/*
 * Toolbar page of the debugger. It resolves its workflow and workflow instance from the query
 * string and exposes their identifiers, plus whether the user is an admin or developer, to client
 * script. OnPreInit stores the two identifiers before the base page initializes. The overridden
 * Workflow and WorkflowInstance properties load their objects from those identifiers, and
 * Page_Load registers the script block.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Globalization;
using System.Text;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Design.Web.UI;

using Diag = SelleZo.Sequence.Diagnostics;


namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public class WFDebuggerToolbar : DebuggerPage
    {
        Guid workflowId;
        long workflowInstanceId;

        protected HtmlForm form1;
        protected ScriptManager PageScriptManager;

        /// <summary>
        /// Not cached: every read calls the definition service again, and the same holds for
        /// WorkflowInstance below.
        /// </summary>
        protected override Workflow Workflow
        {
            get { return this.DefinitionService.GetWorkflow(workflowId); }
        }
        protected override WorkflowInstance WorkflowInstance
        {
            get { return WorkflowElementHelper.GetWorkflowInstance(workflowInstanceId); }
        }

        protected override void OnPreInit(EventArgs e)
        {
            workflowId = new Guid(Request.QueryString["workflowId"]);
            workflowInstanceId = long.Parse(Request.QueryString["workflowInstanceId"]);

            base.OnPreInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            StringBuilder strb = new StringBuilder();
            strb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            strb.AppendFormat("var workflowId = \"{0}\";\n\t", this.workflowId);
            // Invariant culture keeps the number a valid JavaScript literal; the boolean is
            // lower-cased so script reads it as true or false.
            strb.AppendFormat("var workflowInstanceId = {0};\n", this.workflowInstanceId.ToString(CultureInfo.InvariantCulture));
            strb.AppendFormat("var isAdminOrDeveloper = {0};\n", this.IsAdminOrDeveloper().ToString().ToLower());
            strb.Append("\n//-->\n</script>\n");
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "workflowProp", strb.ToString(), false);
        }
    }
}
