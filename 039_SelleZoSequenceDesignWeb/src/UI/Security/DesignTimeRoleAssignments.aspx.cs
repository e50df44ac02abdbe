/*
 * Guards the design-time role assignment page. The workflow space id comes from the "resourceId"
 * query value, and the space is looked up once per request. Access needs both the
 * SetDesignTimePermissions and View actions on that space.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    using SelleZo.Sequence.Design.Framework;
    using SelleZo.Sequence.Design.Security.AccessControl;
    using SelleZo.Sequence.Extensions.Web;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;
    using System;

    public class DesignTimeRoleAssignments : DefaultCultureSequencePage
    {
        private WorkflowSpace workflowSpace;

        protected Guid WorkflowSpaceId
        {
            get
            {
                Guid workflowSpaceId;
                GuidUtil.TryParse(this.Request.QueryString["resourceId"], out workflowSpaceId);
                return workflowSpaceId;
            }
        }

        protected WorkflowSpace WorkflowSpace
        {
            get
            {
                // The lookup runs only while the field is null. If TryGetWorkflowSpace finds
                // nothing and leaves the field null, the lookup is tried again on the next access.
                if (this.workflowSpace == null)
                {
                    this.Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflowSpace(this.WorkflowSpaceId, out workflowSpace);
                }

                return this.workflowSpace;
            }
        }

        protected override bool IsAccessAllowed()
        {
            return this.HasDesignTimePermissions(this.WorkflowSpace, WorkflowDesignTimeAuthorizedActions.SetDesignTimePermissions, WorkflowDesignTimeAuthorizedActions.View);
        }
    }
}
