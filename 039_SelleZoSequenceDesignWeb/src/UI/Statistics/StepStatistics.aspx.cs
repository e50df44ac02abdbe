/*
 * Hosts the StatisticsList control on the wizard's start page. The list is bound only on the first
 * request that is not asynchronous. The workflowId client variable is emitted on every render.
 */
using System;
using System.Text;

using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Constants;
using System.Xml.XPath;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Authorization;
using SelleZo.Sequence.Web.Design.Web;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class StepStatistics : WorkflowPage
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Postbacks and async requests do not rebind the list.
            if (!Page.IsPostBack && !Page.IsAsync)
            {
                FillExistingStatistics();
            }

            RegisterJSVariables();
        }

        protected void FillExistingStatistics()
        {
            try
            {
                // Any failure in finding or binding the list is logged, and the page still
                // renders.
                StatisticsList l = statisticsStartPage.FindControl<StatisticsList>("StatisticsLst");
                l.DataBind();
            }
            catch (Exception e)
            {
                DiagnosticUtility.EventLog.LogError("FillExistingStatistics", e.Message, e);
            }
        }
        protected void RegisterJSVariables()
        {
            StringBuilder script = new StringBuilder();
            script.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            script.AppendFormat("var workflowId = \"{0}\";\n", WorkflowId);
            script.Append("//-->\n</script>\n");
            // RegisterClientScriptBlock places the script near the start of the form, so
            // workflowId is defined before scripts that come later.
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "variables", script.ToString(), false);
        }
    }
}
