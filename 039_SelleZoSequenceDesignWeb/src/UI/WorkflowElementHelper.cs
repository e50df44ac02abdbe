/*
 * Static shortcuts to the engine held by WorkflowRuntime. The service properties resolve their
 * service through GetServiceWithCheck each time they are read. The lookup methods call GetService
 * directly to find workflows, activities, links, forms and instances by id. RestartEngine stops
 * and starts the same engine.
 */
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Bidi;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Controls;
using SelleZo.Sequence.Forms.WebControls;
using SelleZo.Sequence.Profile;
using SelleZo.Sequence.Reports.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Services.Common;
using SelleZo.Sequence.Utility;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Configuration;

namespace SelleZo.Sequence.Design.Web.UI
{
    public static class WorkflowElementHelper
    {
        #region Services
        public static IWorkflowEngine Engine
        {
            get { return WorkflowRuntime.Engine; }
        }

        public static IAdministrationService AdministrationService
        {
            get { return Engine.GetServiceWithCheck<IAdministrationService>(); }
        }

        public static IWorkflowDesignService DesignService
        {
            get { return Engine.GetServiceWithCheck<IWorkflowDesignService>(); }
        }

        public static IWorkflowDefinitionService DefinitionService
        {
            get { return Engine.GetServiceWithCheck<IWorkflowDefinitionService>(); }
        }

        public static IWorkflowExecutionService ExecutionService
        {
            get { return Engine.GetServiceWithCheck<IWorkflowExecutionService>(); }
        }

        public static IObsService obsService
        {
            get { return Engine.GetServiceWithCheck<IObsService>(); }
        }

        public static IObsService3 ObsService3
        {
            get { return Engine.GetServiceWithCheck<IObsService3>(); }
        }

        public static SelleZo.Sequence.Security.IAuthorizationService AuthorizationService
        {
            get { return Engine.GetServiceWithCheck<SelleZo.Sequence.Security.IAuthorizationService>(); }
        }

        public static SelleZo.Sequence.Security.IAuthorizationService2 AuthorizationService2
        {
            get { return Engine.GetServiceWithCheck<SelleZo.Sequence.Security.IAuthorizationService2>(); }
        }
        #endregion

        #region Get Objects

        public static Workflow GetWorkflow(Guid workflowId)
        {
            Workflow workflow;
            // The success flag of TryGetWorkflow is discarded, so callers receive only what the
            // out parameter holds.
            Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflow(workflowId, out workflow);
            return workflow;
        }

        public static Activity GetActivity(Guid activityId)
        {
            // Finds the owning workflow first and then its activity; the result is null when
            // either lookup finds nothing.
            Workflow workflow = WfUtil.GetWorkflowByActivityId(Engine, activityId);
            if (workflow != null)
                return workflow.Activities.Where(a => a.Id == activityId).FirstOrDefault();

            return null;
        }

        public static Link GetLink(Guid linkId)
        {
            // Same two-step lookup as GetActivity, applied to links.
            Workflow workflow = WfUtil.GetWorkflowByLinkId(Engine, linkId);
            if (workflow != null)
                return workflow.Links.Where(l => l.Id == linkId).FirstOrDefault();

            return null;
        }

        public static SelleZo.Sequence.Forms.Form GetForm(Guid formId)
        {
            return WfUtil.GetFormByFormId(Engine, formId);
        }

        public static WorkflowInstance GetWorkflowInstance(Int64 workflowInstanceId)
        {
            WorkflowInstance workflowInstance = null;
            // ItemDoesNotExistException becomes null, while any other exception is rethrown by the
            // bare throw with its stack trace intact.
            try
            {
                workflowInstance = Engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
            }
            catch(ItemDoesNotExistException)
            {
                return null;
            }
            catch
            {
                throw;
            }
            return workflowInstance;
        }

        public static ActivityInstance GetActivityInstance(Int64 activityInstanceId)
        {
            // No exception is caught here, unlike in GetWorkflowInstance.
            return Engine.GetService<IWorkflowExecutionService>().GetActivityInstance(activityInstanceId);
        }
        #endregion

        public static void RestartEngine()
        {
            // Restarts unless the DisableEngineRestart setting is exactly "1", so a missing
            // setting means restart. Stop and Start act on the same engine object, and if Stop
            // throws, Start is not reached.
            string restart = System.Web.Configuration.WebConfigurationManager.AppSettings["DisableEngineRestart"];
            if (restart != "1")
            {
                IWorkflowEngine engine = Engine;
                if (engine != null)
                {
                    engine.Stop();
                    engine.Start();
                }
            }
        }
    }
}
