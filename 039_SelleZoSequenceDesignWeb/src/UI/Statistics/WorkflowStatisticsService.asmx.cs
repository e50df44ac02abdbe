/*
 * A script-callable web service with session access and two operations. ValidateStatistic passes a
 * workflow id and expression text to the statistics service. DeleteStatistic removes one statistic
 * through the design service's edit context and submits the definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Audits;
using SelleZo.Sequence.Exceptions;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    [WebService(Namespace = "http://vendor.example/sequence/2011/11/workflow/design")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    public class WorkflowStatisticsService : WebService
    {
        /// <summary>
        /// Resolved from the engine on every access.
        /// </summary>
        private IWorkflowDesignService DesignService { get { return WorkflowRuntime.Engine.GetService<IWorkflowDesignService>(); } }

        [WebMethod(EnableSession = true)]
        public bool ValidateStatistic(Guid workflowId, string expreesion)
        {
            // Returns the statistics service's verdict for this workflow and expression.
            IWorkflowStatisticsService srv = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowStatisticsService>();
            return srv.ValidateStatisticsExpression(workflowId, expreesion);
        }

        [WebMethod(EnableSession = true)]
        public bool DeleteStatistic(Guid workflowId, Guid statisticId)
        {
            // An unknown workflow returns false without opening an edit context.
            Workflow workflow = DesignService.GetWorkflow(workflowId);
            if (workflow != null)
            {
                try
                {
                    using (WorkflowEditContext context = DesignService.RequestEditContext(workflow))
                    {
                        Workflow flow = (Workflow)context.RootWorkflowElement;
                        WorkflowStatisticItem statistic = flow.Statistics.StatisticItems.FirstOrDefault(s => s.Id == statisticId);
                        flow.Statistics.StatisticItems.Remove(statistic);
                        context.Validate();
                        context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly | WorkflowEditContextSubmitOptions.FullValidation);
                        // Returns from inside the using block, so the context is disposed after
                        // SubmitChanges completes.
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // Uses the same mapping as StatisticsList: SQL error 50000 becomes a "used by
                    // gauge" message, and anything else becomes a generic failure. Both are thrown
                    // as new plain exceptions without the original exception attached.
                    if (ex is System.Data.SqlClient.SqlException && (ex as System.Data.SqlClient.SqlException).Number == 50000)
                    {
                        throw new Exception(string.Format("The selected statistics cannot be deleted\nbecause gauge '{0}' uses it.", ex.Message));
                    }
                    throw new Exception("Failed to deleted the selected statistics.");
                }
            }
            return false;
        }
    }
}
