using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Security.AccessControl;
using System;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Workflow space resolver class.
    /// </summary>
    public class WorkflowSpaceResolutionService : RootComponentResolutionService
    {
        private Guid workflowSpaceId;

        /// <summary>
        /// Initializes an instance of <see cref="WorkflowSpaceResolutionService"/>.
        /// </summary>
        /// <param name="workflowSpaceId">The workflow space identifier used to create the service.</param>
        public WorkflowSpaceResolutionService(Guid workflowSpaceId)
        {
            this.workflowSpaceId = workflowSpaceId;
        }

        /// <inheritdoc/>
        public override string BaseQuery
        {
            get
            {
                // Uses the same "workflowSpaceId" key that WorkflowSpaceResolutionServiceFactory
                // reads.
                return "workflowSpaceId=" + workflowSpaceId.ToString();
            }
        }

        /// <inheritdoc/>
        public override object GetRootComponent(IComponentDesignerHost host)
        {
            var service = (IWorkflowDesignService)host.GetService(typeof(IWorkflowDesignService));

            var workflow = service.GetWorkflowSpace(workflowSpaceId);
            // View permission is verified after loading and before the space is returned as the
            // root component.
            service.VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.View);
            return workflow;
        }
    }
}
