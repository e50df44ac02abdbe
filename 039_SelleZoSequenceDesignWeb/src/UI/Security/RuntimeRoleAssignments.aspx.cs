/*
 * Page that checks permissions for runtime role assignments on a workflow space. The space id is
 * taken from the resourceId query value and the space is looked up once per page instance. Access
 * is granted according to the design-time permission check for that space with the
 * SetRuntimePermissions and View actions.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;


namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class RuntimeRoleAssignments : DefaultCultureSequencePage
    {
        WorkflowSpace workflowSpace;

        protected Guid WorkflowSpaceId
        {
            get
            {
                Guid workflowSpaceId;

                // The result of the parse is ignored; whatever value GuidUtil.TryParse leaves in
                // the out variable is what the lookup below receives.
                GuidUtil.TryParse(Request.QueryString["resourceId"], out workflowSpaceId);

                return workflowSpaceId;
            }
        }

        protected WorkflowSpace WorkflowSpace
        {
            get
            {
                // The space is cached in the field after the first successful lookup; if the
                // lookup leaves it null, it is tried again on the next access.
                if (workflowSpace == null)
                {
                    Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflowSpace(WorkflowSpaceId, out workflowSpace);
                }

                return workflowSpace;
            }
        }

        protected override bool IsAccessAllowed()
        {
            // The same two actions are listed in WorkflowRuntimeRoles.PermissionActions.
            return HasDesignTimePermissions(WorkflowSpace, WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions, WorkflowDesignTimeAuthorizedActions.View);
        }
    }
}
