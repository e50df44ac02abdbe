using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.Rules.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.Forms;
using SelleZo.Sequence.Extensions.Services;
using SelleZo.Sequence.Security.DataViews;
using SelleZo.Sequence.Administration.ExchangeService;
using System.Diagnostics;

namespace SelleZo.Sequence.Studio
{
    /// <summary>
    /// Helper class 
    /// </summary>
    public class WorkflowElementHelper
    {
        /// <summary>
        /// Gets the Workflow Engine.
        /// </summary>
        /// <value>The engine.</value>
        public static IWorkflowEngine Engine
        {
            get { return Global.Engine; }
        }

        /// <summary>
        /// Gets the Administration service
        /// </summary>
        /// <value>The administration service.</value>
        public static IAdministrationService AdministrationService
        {
            // Each service accessor asks the engine on every call, so nothing is cached here and a
            // restarted engine is picked up at once.
            get { return Global.Engine.GetServiceWithCheck<IAdministrationService>(); }
        }

        /// <summary>
        /// Gets the Design service
        /// </summary>
        /// <value>The design service.</value>
        public static IWorkflowDesignService DesignService
        {
            get { return Global.Engine.GetServiceWithCheck<IWorkflowDesignService>(); }
        }

        /// <summary>
        /// Gets the Definition service
        /// </summary>
        /// <value>The definition service.</value>
        public static IWorkflowDefinitionService DefinitionService
        {
            get { return Global.Engine.GetServiceWithCheck<IWorkflowDefinitionService>(); }
        }

        /// <summary>
        /// Gets the Execution service
        /// </summary>
        /// <value>The execution service.</value>
        public static IWorkflowExecutionService ExecutionService
        {
            get { return Global.Engine.GetServiceWithCheck<IWorkflowExecutionService>(); }
        }

        /// <summary>
        /// Gets the OBS service
        /// </summary>
        /// <value>The OBS service.</value>
        public static IObsService obsService
        {
            get { return Global.Engine.GetServiceWithCheck<IObsService>(); }
        }

        /// <summary>
        /// Gets the OBS service
        /// </summary>
        /// <value>The OBS service.</value>
        public static IObsService3 ObsService3
        {
            get { return Global.Engine.GetServiceWithCheck<IObsService3>(); }
        }
        /// <summary>
        /// Gets the Authorization service
        /// </summary>
        /// <value>The authorization service.</value>
        public static IAuthorizationService AuthorizationService
        {
            get { return Global.Engine.GetServiceWithCheck<IAuthorizationService>(); }
        }

        /// <summary>
        /// Gets the second Authorization service
        /// </summary>
        /// <value>The second authorization service.</value>
        public static IAuthorizationService2 AuthorizationService2
        {
            get { return Global.Engine.GetServiceWithCheck<IAuthorizationService2>(); }
        }

        /// <summary>
        /// Gets a Workflow by Id.
        /// </summary>
        /// <param name="workflowId">The Workflow's id</param>
        /// <returns>Workflow definition</returns>
        public static Workflow GetWorkflow(Guid workflowId)
        {
            // Stays null when the definition service cannot find the workflow, so callers must
            // check for null.
            Workflow w;
            Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflow(workflowId, out w);
            return w;
        }
        /// <summary>
        /// Gets an Activity by Id.
        /// </summary>
        /// <param name="activityId">The Activity's id</param>
        /// <returns>Activity definition</returns>
        public static Activity GetActivity(Guid activityId)
        {
            Activity act = null;
            // The activity is found by first locating its owning workflow; if no workflow holds
            // the id, null is returned.
            Workflow wd = WfUtil.GetWorkflowByActivityId(Engine, activityId);
            if (wd != null)
            {
                act = wd.Activities.Where(a => a.Id == activityId).FirstOrDefault();
            }
            return act;
        }

        /// <summary>
        /// Gets a Link by its Id.
        /// </summary>
        /// <param name="linkId">The Link's id</param>
        /// <returns>Link definition</returns>
        public static Link GetLink(Guid linkId)
        {
            Link link = null;

            // As with activities, a link id that belongs to no workflow yields null rather than an
            // exception.
            Workflow wd = WfUtil.GetWorkflowByLinkId(Engine, linkId);
            if (wd != null)
            {
                link = wd.Links.Where(l => l.Id == linkId).FirstOrDefault();
            }
            return link;
        }

        /// <summary>
        /// Gets a Form by its Id.
        /// </summary>
        /// <param name="formId">The form id.</param>
        /// <returns>SelleZo.Sequence.Forms.Form</returns>
        public static SelleZo.Sequence.Forms.Form GetForm(Guid formId)
        {
            return WfUtil.GetFormByFormId(Engine, formId);
        }

        /// <summary>
        /// Gets a Workflow Instance by its Id.
        /// </summary>
        /// <param name="workflowInstanceId">The Workflow Instance's Id</param>
        /// <returns>SelleZo.Sequence.Runtime.IWorkflowInstance.WorkflowInstance</returns>
        public static WorkflowInstance GetWorkflowInstance(long workflowInstanceId)
        {
            WorkflowInstance wi = null;
            // A missing instance is turned into null; every other exception is rethrown unchanged.
            try
            {
                wi = Engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
            }
            catch (SelleZo.Sequence.ComponentModel.ItemDoesNotExistException)
            {
                return null;
            }
            catch
            {
                throw;
            }
            return wi;
        }

        /// <summary>
        /// Gets the activity instance.
        /// </summary>
        /// <param name="activityInstanceId">The id of the activity instance.</param>
        /// <returns></returns>
        public static ActivityInstance GetActivityInstance(long activityInstanceId)
        {
            return Engine.GetService<IWorkflowExecutionService>().GetActivityInstance(activityInstanceId);
        }

        /// <summary>
        /// Restarts the engine.
        /// </summary>
        public static void RestartEngine()
        {
            // Setting DisableEngineRestart to "1" turns restart into a no-op; any other value, or
            // no setting at all, allows it.
            string setting = WebConfigurationManager.AppSettings["DisableEngineRestart"];
            if (setting != "1")
            {
                IWorkflowEngine engine = Global.Engine;
                if (engine != null)
                {
                    // Stop must finish before Start so the engine is never started twice over
                    // itself.
                    engine.Stop();
                    engine.Start();
                }
            }
        }

        /// <summary>
        /// Starts the engine again after it stops, if there is still an engine to start.
        /// </summary>
        static void engine_Stopped(object sender, EventArgs e)
        {
            IWorkflowEngine engine = Global.Engine;
            if (engine != null)
            {
                engine.Start();
            }
        }

    }
}
