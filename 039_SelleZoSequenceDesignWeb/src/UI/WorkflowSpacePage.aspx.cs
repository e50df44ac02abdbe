/*
 * A page for a single workflow space, chosen by the workflowSpaceId query value and loaded during
 * PreInit.
 */
using System;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowSpacePage : WorkflowElementPage<WorkflowSpace>
    {
        public const string WorkflowSpaceIdKey = "workflowSpaceId";

        protected Guid WorkflowSpaceId
        {
            get
            {
                Guid workflowSpaceId = Guid.Empty;
                // The id starts as Guid.Empty, and whatever GuidUtil.TryParse yields for the query
                // value is what GetWorkflowSpace receives.
                GuidUtil.TryParse(Request.QueryString[WorkflowSpaceIdKey], out workflowSpaceId);
                return workflowSpaceId;
            }
        }

        protected override WorkflowSpace GetWorkflowElement(IWorkflowDesignService service)
        {
            return service.GetWorkflowSpace(WorkflowSpaceId);
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs the element lookup during PreInit, before the page's controls are created.
            GetWorkflowElement();
        }
    }
}
