namespace SelleZo.Sequence.Runtime
{
    using System.Collections.Generic;
    using SelleZo.Sequence.Data;

    /// <summary>
    /// Workflow execution internal service contract.
    /// </summary>
    internal interface IWorkflowExecutionInternalService
    {
        #region Workflow redirection.
        /// <summary>
        /// Gets workflow redirection mode.
        /// </summary>
        WorkflowRedirectMode RedirectMode { get; }
        #endregion

        #region Workflow instance processing.
        /// <summary>
        /// Gets workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId">Workflow instance id.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstanceMetadata GetWorkflowInstance(long workflowInstanceId);
        /// <summary>
        /// Gets activity instance in specified workflow.
        /// </summary>
        /// <param name="activityInstanceId">Activity instance id.</param>
        /// <param name="activityInstance">Activity instance.</param>
        /// <param name="workflowInstance">Owner workflow instance.</param>
        void GetActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstance, out WorkflowInstanceMetadata workflowInstance);
        /// <summary>
        /// Queries workflow instances.
        /// </summary>
        /// <param name="selectArguments">Query arguments.</param>
        /// <param name="userId">User id.</param>
        /// <returns>Query results.</returns>
        IEnumerable<WorkflowInstanceMetadata> QueryWorkflowInstances(WorkflowInstanceSelectArguments selectArguments, int userId);
        /// <summary>
        /// Queries activity instances.
        /// </summary>
        /// <param name="selectArguments">Query arguments.</param>
        /// <param name="activityInstances">Query activity instances results.</param>
        /// <param name="workflowInstances">Query workflow instances results.</param>
        void QueryActivityInstances(ActivityInstanceSelectArguments selectArguments, out IEnumerable<ActivityInstanceMetadata> activityInstances, out IEnumerable<WorkflowInstanceMetadata> workflowInstances);
        /// <summary>
        /// Creates workflow instance store.
        /// </summary>
        /// <param name="workflow">Workflow instance.</param>
        /// <param name="workflowInstance">Target workflow instance.</param>
        /// <returns>Workflow store.</returns>
        WorkflowInstanceStore CreateStore(Workflow workflow, WorkflowInstanceMetadata workflowInstance);
        /// <summary>
        /// Opens workflow instance store.
        /// </summary>
        /// <param name="workflow">Workflow instance.</param>
        /// <param name="workflowInstance">Target workflow instance.</param>
        /// <returns>Workflow store.</returns>
        WorkflowInstanceStore OpenStore(Workflow workflow, WorkflowInstanceMetadata workflowInstance);
        /// <summary>
        /// Called when specified workflow instance executing.
        /// </summary>
        /// <param name="workflowInstance">Workflow instance.</param>
        void OnWorkflowInstanceExecuting(WorkflowInstance workflowInstance);
        /// <summary>
        /// Called when specified workflow instance idled.
        /// </summary>
        /// <param name="workflowInstance">Workflow instance.</param>
        void OnWorkflowInstanceIdled(WorkflowInstance workflowInstance);
        /// <summary>
        /// Called when specified workflow instance completing.
        /// </summary>
        /// <param name="workflowInstance">Workflow instance.</param>
        void OnWorkflowInstanceCompleting(WorkflowInstance workflowInstance);
        /// <summary>
        /// Called when specified workflow instance completed.
        /// </summary>
        /// <param name="workflowInstance">Workflow instance.</param>
        void OnWorkflowInstanceCompleted(WorkflowInstance workflowInstance);
        /// <summary>
        /// Called when specified workflow instance aborted.
        /// </summary>
        /// <param name="workflowInstance">Workflow instance.</param>
        void OnWorkflowInstanceAborted(WorkflowInstance workflowInstance);
        #endregion
    }
}
