using SelleZo.Sequence.Runtime;
using System;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Workflow element resolver class.
    /// </summary>
    public class SolutionResolutionService : RootComponentResolutionService, IComponentResolutionService
    {
        private Guid solutionId;

        /// <summary>
        /// Initializes an instance of <see cref="SolutionResolutionService"/>.        
        /// </summary>
        /// <param name="solutionId">The solution identifier used to create the service.</param>
        public SolutionResolutionService(Guid solutionId)
        {
            this.solutionId = solutionId;
        }

        /// <inheritdoc/>
        public override string BaseQuery
        {
            get
            {
                // Uses the same key that SolutionResolutionServiceFactory reads, so the query
                // round-trips. For example: solutionId=0f8fad5b-d9cb-469f-a165-70867728950e.
                return "solutionId=" + solutionId.ToString();
            }
        }

        /// <inheritdoc/>
        public override object GetRootComponent(IComponentDesignerHost host)
        {
            return ((IWorkflowDesignService)host.GetService(typeof(IWorkflowDesignService))).GetSolution(solutionId);
        }

        /// <summary>
        /// Gets a component for a certain parent component.
        /// </summary>
        /// <param name="host">Designer host.</param>
        /// <param name="parent">Parent component.</param>
        /// <returns>The requested component or parent if unable to resolve.</returns>
        public object GetComponent(IComponentDesignerHost host, object parent)
        {
            // No child resolution is done. The parent is returned as the resolved component.
            return parent;
        }
    }

    /// <summary>
    /// Workflow element resolver class.
    /// </summary>
    public class WorkflowResolutionService : RootComponentResolutionService, IComponentResolutionService
    {
        private Guid workflowId;

        /// <summary>
        /// Initializes an instance of <see cref="WorkflowResolutionService"/>.
        /// </summary>
        /// <param name="workflowId">The workflow identifier used to create the service.</param>
        public WorkflowResolutionService(Guid workflowId)
        {
            this.workflowId = workflowId;
        }

        /// <inheritdoc/>
        public override string BaseQuery
        {
            get
            {
                // Uses the same "workflowId" key that WorkflowResolutionServiceFactory reads.
                return "workflowId=" + workflowId.ToString();
            }
        }

        /// <inheritdoc/>
        public override object GetRootComponent(IComponentDesignerHost host)
        {
            // ServiceContainer.AddService throws if the type is already registered, so the old
            // service is removed first. It is replaced before the workflow is loaded.
            host.RemoveService(typeof(IComponentAuthorizationService));
            host.AddService(typeof(IComponentAuthorizationService), new WorkflowComponentAuthorizationService());
            
            return ((IWorkflowDesignService)host.GetService(typeof(IWorkflowDesignService))).GetWorkflow(workflowId);
        }

       /// <summary>
       /// Gets a component for a certain parent component.
       /// </summary>
       /// <param name="host">Designer host.</param>
       /// <param name="parent">Parent component.</param>
       /// <returns>The requested component or parent if unable to resolve.</returns>
        public object GetComponent(IComponentDesignerHost host, object parent)
        {
            // No child resolution is done. The parent is returned as the resolved component.
            return parent;
        }
    }

}
