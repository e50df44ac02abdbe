/*
 * Code-behind for a dialog that reads the workflow id, element id and element type from the query
 * string and shapes the page from them. A Guid.Empty element type means the workflow itself is the
 * subject; any other value means an object in it. The results are exposed as strings that the
 * markup writes out, and the three ids are emitted as script variables for the client.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Text;
using SelleZo.Sequence.Studio.BasePages;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl
{
    public class CheckWFDialog : WorkflowPage
    {
        #region Protected Controls
        protected HtmlForm Form1;
        #endregion

        #region Protected/Public Variables
        protected string ChkFutureInstancesOnly = string.Empty;
        public string Object = string.Empty;
        public string VisibleStr = string.Empty;
        protected string ShowFutureInstancesOnlyStr = string.Empty;
        #endregion

        #region Event Handlers
        protected void Page_Load(object sender, EventArgs e)
        {
            // new Guid throws when a parameter is missing (ArgumentNullException) or malformed
            // (FormatException), so all three parameters are required.
            this.WorkflowId = new Guid(Request.QueryString["workflowId"]);
            
            Guid workflowElementId = new Guid(Request.QueryString["workflowElementId"]);
            Guid workflowElementType = new Guid(Request.QueryString["workflowElementType"]);
            
            SqlParameter parameter = new SqlParameter("@workflowId", SqlDbType.Int, 4);
            parameter.Value = WorkflowId;
            
            // For example, an element type of Guid.Empty gives Object "Workflow" and an empty
            // VisibleStr; any other type gives "Object" and a hidden style.
            this.Object = (workflowElementType == Guid.Empty)? "Workflow" : "Object";
            this.VisibleStr = (workflowElementType == Guid.Empty) ? "" : "style=\"display:none\"";
            // Hidden by default; only the workflow case can show it.
            this.ShowFutureInstancesOnlyStr = "style=\"display:none\"";

            if (this.VisibleStr == String.Empty)
            {
                try
                {
                    // Shown only when the AllowVersioning app setting is "yes" in any casing. A
                    // missing setting makes ToLower throw, and the catch logs it and leaves the
                    // option hidden.
                    this.ShowFutureInstancesOnlyStr = WebConfigurationManager.AppSettings["AllowVersioning"].ToLower() == "yes" ? "" : "style=\"display:none\"";
                }
                catch (Exception ex)
                {
                    Util.LogError(ex,"CheckWFDialog.aspx","Page_Load");
                    this.ShowFutureInstancesOnlyStr = "style=\"display:none\"";
                }
            }

            StringBuilder script = new StringBuilder();
            script.Append("<script type=\"text/javascript\">\n<!--\n\t");
            // Guids are written in their default hyphenated form inside double quotes.
            script.Append("var workflowId = \"" + this.WorkflowId + "\";\n\t");
            script.Append("var workflowElementId = \"" + workflowElementId + "\";\n\t");
            script.Append("var workflowElementType = \"" + workflowElementType + "\";\n");
            script.Append("//-->\n</script>");
            // Registered as a client script block under the key "variables", so it is emitted once
            // per page.
            this.ClientScript.RegisterClientScriptBlock(typeof(Page), "variables", script.ToString());

        }
        #endregion
        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent attaches Page_Load before base.OnInit, so the handler is in place
        /// before the Load event.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
