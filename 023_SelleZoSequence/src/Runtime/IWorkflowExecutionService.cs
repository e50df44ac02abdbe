namespace SelleZo.Sequence.Runtime
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Workflow execution service contract.
    /// </summary>
    public interface IWorkflowExecutionService
    {
        #region Events.
        /// <summary>
        /// An Event indicating that a workflow instance is executing.
        /// </summary>
        event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceExecuting;
        /// <summary>
        /// An Event indicating that a workflow instance is idled.
        /// </summary>
        event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceIdled;
        /// <summary>
        /// An Event indicating that a workflow instance is completing.
        /// </summary>
        event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceCompleting;
        /// <summary>
        /// An Event indicating that a workflow instance is completed.
        /// </summary>
        event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceCompleted;
        /// <summary>
        /// An Event indicating that a workflow instance is aborted.
        /// </summary>
        event EventHandler<WorkflowInstanceEventArgs> WorkflowInstanceAborted;
        #endregion

        #region Workflow redirection.
        /// <summary>
        /// Gets workflow redirection mode.
        /// </summary>
        WorkflowRedirectMode RedirectMode { get; }
        #endregion

        #region Workflow instance starting.
        /// <summary>
        /// Starts a new instance of specified workflow.
        /// </summary>
        /// <param name="workflowId">Workflow id.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(Guid workflowId);
        /// <summary>
        /// Starts a new instance of specified workflow with specified initial variable values.
        /// </summary>
        /// <param name="workflowId">Workflow id.</param>
        /// <param name="namedVariableValues">Named variable values.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(Guid workflowId, Dictionary<string, object> namedVariableValues);
        /// <summary>
        /// Starts a new instance of specified workflow.
        /// </summary>
        /// <param name="workflow">Workflow.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(Workflow workflow);
        /// <summary>
        /// Starts a new instance of specified workflow with specified initial variable values.
        /// </summary>
        /// <param name="workflow">Workflow.</param>
        /// <param name="namedVariableValues">Named variable values.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(Workflow workflow, Dictionary<string, object> namedVariableValues);
        /// <summary>
        /// Starts a new instance of specified workflow.
        /// </summary>
        /// <param name="workflow"> Workflow. </param>
        /// <param name="startParameters">Workflow start parameters.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(
            Workflow workflow,
            WorkflowStartParameters startParameters);

        /// <summary>
        /// Starts a new instance of specified sub workflow.
        /// </summary>
        /// <param name="workflowId">Workflow id.</param>
        /// <param name="activityInstance">Owner activity instance.</param>
        /// <returns>Sub workflow instance.</returns>
        WorkflowInstance StartSubWorkflow(Guid workflowId, ActivityInstance activityInstance);
        /// <summary>
        /// Starts a new instance of specified sub workflow with specified initial variable values.
        /// </summary>
        /// <param name="workflowId">Workflow id.</param>
        /// <param name="activityInstance">Owner activity instance.</param>
        /// <param name="namedVariableValues">Named variable values.</param>
        /// <returns>Sub workflow instance.</returns>
        WorkflowInstance StartSubWorkflow(Guid workflowId, ActivityInstance activityInstance, Dictionary<string, object> namedVariableValues);
        /// <summary>
        /// Starts a new instance of specified sub workflow.
        /// </summary>
        /// <param name="workflow">Workflow.</param>
        /// <param name="activityInstance">Owner activity instance.</param>
        /// <returns>Sub workflow instance.</returns>
        WorkflowInstance StartSubWorkflow(Workflow workflow, ActivityInstance activityInstance);
        /// <summary>
        /// Starts a new instance of specified sub workflow with specified initial variable values.
        /// </summary>
        /// <param name="workflow">Workflow.</param>
        /// <param name="activityInstance">Owner activity instance.</param>
        /// <param name="namedVariableValues">Named variable values.</param>
        /// <returns>Sub workflow instance.</returns>
        WorkflowInstance StartSubWorkflow(Workflow workflow, ActivityInstance activityInstance, Dictionary<string, object> namedVariableValues);

        /// <summary>
        /// Starts a new instance of specified sub workflow.
        /// </summary>
        /// <param name="workflow">Workflow.</param>
        /// <param name="activityInstance">Owner activity instance.</param>
        /// <param name="startParameters">Workflow start parameters.</param>
        /// <returns>Sub workflow instance.</returns>
        WorkflowInstance StartSubWorkflow(
            Workflow workflow,
            ActivityInstance activityInstance,
            WorkflowStartParameters startParameters);

        /// <summary>
        /// Starts a new instance of specified workflow with specified initial variable values.
        /// </summary>
        /// <param name="sourceWorkflowInstance">Source workflow instance.</param>
        /// <param name="namedVariableValues">Named variable values.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(WorkflowInstance sourceWorkflowInstance, Dictionary<string, object> namedVariableValues);
        /// <summary>
        /// Starts a new instance of specified workflow.
        /// </summary>
        /// <param name="sourceWorkflowInstanceId">Source workflow instance id.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(long sourceWorkflowInstanceId);
        /// <summary>
        /// Starts a new instance of specified workflow with specified initial variable values.
        /// </summary>
        /// <param name="sourceWorkflowInstanceId">Source workflow instance id.</param>
        /// <param name="namedVariableValues">Named variable values.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(long sourceWorkflowInstanceId, Dictionary<string, object> namedVariableValues);
        /// <summary>
        /// Starts a new instance of specified workflow.
        /// </summary>
        /// <param name="sourceWorkflowInstance">Source workflow instance.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance StartWorkflow(WorkflowInstance sourceWorkflowInstance);
        #endregion

        #region Workflow instance processing.
        /// <summary>
        /// Gets workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId">Workflow instance id.</param>
        /// <returns>Workflow instance.</returns>
        WorkflowInstance GetWorkflowInstance(long workflowInstanceId);
        /// <summary>
        /// Gets sub workflow instance.
        /// </summary>
        /// <param name="activityInstance">Owner activity instance.</param>
        /// <param name="subworkflowInstanceId">Subworkflow instance id.</param>
        /// <returns>Sub workflow instance.</returns>
        WorkflowInstance GetSubWorkflowInstance(ActivityInstance activityInstance, long subworkflowInstanceId);

        /// <summary>
        /// Redirects workflow instance with specified instance id.
        /// </summary>
        /// <param name="workflowInstanceId"> Workflow instance id. </param>
        void RedirectWorkflowInstance(long workflowInstanceId);
        /// <summary>
        /// Redirects a specified workflow instance.
        /// </summary>
        /// <param name="workflowInstance"> Workflow instance. </param>
        void RedirectWorkflowInstance(WorkflowInstance workflowInstance);
        /// <summary>
        /// Executes a specified activity instance to perform the work that has been defined.
        /// </summary>
        /// <param name="ctx"> Activity instance execution context. </param>
        /// <param name="doRedirect"> Indicates whether redirect workflow instance or not. </param>
        void ExecuteActivity(
            ActivityExecutionContext ctx,
            bool doRedirect);

        /// <summary>
        /// Deletes workflow instance with specified instance id.
        /// </summary>
        /// <param name="workflowInstanceId"> Workflow instance id. </param>
        /// <returns> Deletion result. </returns>
        WorkflowInstanceDeleteResult DeleteWorkflowInstance(long workflowInstanceId);
        /// <summary>
        /// Deletes specified workflow instance.
        /// </summary>
        /// <param name="workflowInstance"> Workflow instance. </param>
        /// <returns> Deletion result. </returns>
        WorkflowInstanceDeleteResult DeleteWorkflowInstance(WorkflowInstance workflowInstance);
        /// <summary>
        /// Aborts workflow instance with specified instance id.
        /// </summary>
        /// <param name="workflowInstanceId"> Workflow instance id. </param>
        /// <returns> Abort result. </returns>
        WorkflowInstanceAbortResult AbortWorkflowInstance(long workflowInstanceId);
        /// <summary>
        /// Aborts specified workflow instance.
        /// </summary>
        /// <param name="workflowInstance"> Workflow instance. </param>
        /// <returns> Abort result. </returns>
        WorkflowInstanceAbortResult AbortWorkflowInstance(WorkflowInstance workflowInstance);
        /// <summary>
        /// Rolls back specified workflow instance.
        /// </summary>
        /// <param name="workflowInstance"> Workflow instance. </param>
        /// <returns> Rollback result. </returns>
        WorkflowInstanceRollbackResult RollbackWorkflowInstance(WorkflowInstance workflowInstance);
        /// <summary>
        /// Rolls back specified workflow instance.
        /// </summary>
        /// <param name="workflowInstance"> Workflow instance. </param>
        /// <param name="parameters"> Rollback parameters. </param>
        /// <returns> Rollback result. </returns>
        WorkflowInstanceRollbackResult RollbackWorkflowInstance(
            WorkflowInstance workflowInstance,
            WorkflowInstanceRollbackParameters parameters);

        /// <summary>
        /// Rolls back to activity instance.
        /// </summary>
        /// <param name="activityInstanceId"> Target activity Instance Id.</param>
        /// <returns> Rollback result.</returns>
        WorkflowInstanceRollbackResult RollbackToActivityInstance(long activityInstanceId);

        /// <summary>
        /// Rolls back to activity instance.
        /// </summary>
        /// <param name="parameters"> Rollback parameters. </param>
        /// <returns> Rollback result.</returns>
        WorkflowInstanceRollbackResult RollbackToActivityInstance(WorkflowInstanceRollbackParameters parameters);

        /// <summary>
        /// Rolls back to activity instance.
        /// </summary>
        /// <param name="workflowInstance"> Target workflow instance. </param>
        /// <param name="activityInstanceId"> Target activity Instance Id.</param>
        /// <returns> Rollback result.</returns>
        WorkflowInstanceRollbackResult RollbackToActivityInstance(WorkflowInstance workflowInstance, long activityInstanceId);

        /// <summary>
        /// Rolls back to activity instance.
        /// </summary>
        /// <param name="workflowInstance"> Target workflow instance. </param>
        /// <param name="parameters"> Rollback parameters. </param>
        /// <returns> Rollback result.</returns>
        WorkflowInstanceRollbackResult RollbackToActivityInstance(
            WorkflowInstance workflowInstance,
            WorkflowInstanceRollbackParameters parameters);

        /// <summary>
        /// Gets activity instance with specified instance id.
        /// </summary>
        /// <param name="activityInstanceId"> Activity instance id. </param>
        /// <returns> Activity instance. </returns>
        ActivityInstance GetActivityInstance(long activityInstanceId);
        /// <summary>
        /// Selects workflow instances by specified select arguments.
        /// </summary>
        /// <param name="selectArguments"> Select arguments of workflow instances for query. </param>
        /// <returns>Query results.</returns>
        IEnumerable<WorkflowInstance> SelectWorkflowInstance(WorkflowInstanceSelectArguments selectArguments);
        /// <summary>
        /// Selects activity instances by specified select arguments.
        /// </summary>
        /// <param name="selectArguments"> Select arguments of activity instances for query. </param>
        /// <returns>Query results.</returns>
        IEnumerable<ActivityInstance> SelectActivityInstance(ActivityInstanceSelectArguments selectArguments);
        #endregion
    }
}
