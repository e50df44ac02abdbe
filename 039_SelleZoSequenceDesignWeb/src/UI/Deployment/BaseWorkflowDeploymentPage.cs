/*
 * Base page for workflow deployment screens. It reads the workflowId request value and loads that
 * workflow through the workflow definition service fetched at construction. Access is granted only
 * when HasDesignTimePermissions approves that workflow for the actions in PermissionActions, which
 * subclasses can override to change the required actions.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class BaseWorkflowDeploymentPage : DeploymentPage
    {
        /// <summary>
        /// Builds a fresh array on every read, so no caller shares or alters another's copy;
        /// overrides replace the action set that IsAccessAllowed checks.
        /// </summary>
        protected virtual AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                return new AuthorizedActionQualifiedName[]
                {
                    WorkflowDesignTimeAuthorizedActions.View,
                    WorkflowDesignTimeAuthorizedActions.ManageVersions
                };
            }
        }

        protected IWorkflowDefinitionService WorkflowDefinitionService
        {
            get;
        }

        public BaseWorkflowDeploymentPage()
        {
            WorkflowDefinitionService = Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
        }

        protected override bool IsAccessAllowed()
        {
            Workflow workflow = GetWorkflow();
            return HasDesignTimePermissions(workflow, PermissionActions);
        }

        protected Workflow GetWorkflow()
        {
            return WorkflowDefinitionService.GetWorkflow(WorkflowId);
        }

        protected bool TryGetWorkflow(out Workflow workflow)
        {
            return WorkflowDefinitionService.TryGetWorkflow(WorkflowId, out workflow);
        }

        protected Guid WorkflowId
        {
            get
            {
                Guid workflowId;
                // The parse's success flag is ignored, so a missing or malformed workflowId yields
                // whatever the out parameter holds after a failed parse; the request value is
                // parsed again on every access.
                GuidUtil.TryParse(Request["workflowId"], out workflowId);
                return workflowId;
            }
        }
    }
}
