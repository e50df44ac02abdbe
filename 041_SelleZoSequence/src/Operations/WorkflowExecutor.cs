using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
	/// <summary>
	/// Represents the workflow instance executor.
	/// </summary>
	public sealed class WorkflowExecutor : OperationExecutor
    {
        /// <summary>
        /// Every operation context is built around this instance, and nothing here checks it for
        /// null.
        /// </summary>
        readonly WorkflowInstance workflowInstance;

        private WorkflowExecutor(WorkflowInstance workflowInstance)
        {
            this.workflowInstance = workflowInstance;
        }

        /// <summary>
        /// Gets the instance workflow instance.
        /// </summary>
        public WorkflowInstance WorkflowInstance { get { return workflowInstance; } }

        /// <summary>
        /// Determines if the instance is permitted to be redirected.
        /// </summary>
        public bool CanRedirectInstance()
        {
            // A fresh context is built for each check; the Can method and the run method each
            // build their own, so nothing carries over between them.
            WorkflowOperationContext operationContext = new WorkflowInstanceRedirectOperationContext(workflowInstance);

            return CanExecuteOperation(operationContext);
        }

        /// <summary>
        /// Initiates the execution of redirect the instance.
        /// </summary>
        public void RedirectInstance()
        {
            WorkflowOperationContext operationContext = new WorkflowInstanceRedirectOperationContext(workflowInstance);

            ExecuteOperation(operationContext);
        }

        /// <summary>
        /// Determines if the instance is permitted to be aborted.
        /// </summary>
        public bool CanAbortInstance()
        {
            WorkflowInstanceAbortOperationContext operationContext = new WorkflowInstanceAbortOperationContext(workflowInstance);

            return CanExecuteOperation(operationContext);
        }

        /// <summary>
        /// Initiates the execution of abort the instance.
        /// </summary>
        public WorkflowInstanceAbortResult AbortInstance()
        {
            WorkflowInstanceAbortOperationContext operationContext = new WorkflowInstanceAbortOperationContext(workflowInstance);

            ExecuteOperation(operationContext);

            // Result is filled by the handler's Invoke, so it stays null if execution does not
            // reach Invoke.
            return operationContext.Result;
        }

        /// <summary>
        /// Determines if the instance is permitted to be deleted.
        /// </summary>
        public bool CanDeleteInstance()
        {
            WorkflowInstanceDeleteOperationContext operationContext = new WorkflowInstanceDeleteOperationContext(workflowInstance);

            return CanExecuteOperation(operationContext);
        }

        /// <summary>
        /// Initiates the execution of delete the instance.
        /// </summary>
        public WorkflowInstanceDeleteResult DeleteInstance()
        {
            WorkflowInstanceDeleteOperationContext operationContext = new WorkflowInstanceDeleteOperationContext(workflowInstance);

            ExecuteOperation(operationContext);

            return operationContext.Result;
        }

        /// <summary>
        /// Determines if the instance is permitted to be updated.
        /// </summary>
        public bool CanUpdateInstanceVariables(Dictionary<string, object> namedVariableValues)
        {
            // The check always uses throwOnError false, so it may differ from an update that later
            // asks to throw.
            WorkflowInstanceUpdateVariablesOperationContext operationContext = new WorkflowInstanceUpdateVariablesOperationContext(workflowInstance, namedVariableValues, false);

            return CanExecuteOperation(operationContext);
        }

        /// <summary>
        /// Initiates the execution of update workflow instance variables.
        /// </summary>
        public void UpdateInstanceVariables(Dictionary<string, object> namedVariableValues)
        {
            // By default a variable that fails to assign is traced and skipped rather than thrown.
            this.UpdateInstanceVariables(namedVariableValues, false);
        }

        /// <summary>
        /// Initiates the execution of update workflow instance variables.
        /// </summary>
        public void UpdateInstanceVariables(Dictionary<string, object> namedVariableValues, bool throwOnError)
        {
            WorkflowInstanceUpdateVariablesOperationContext operationContext = new WorkflowInstanceUpdateVariablesOperationContext(workflowInstance, namedVariableValues, throwOnError);

            ExecuteOperation(operationContext);
        }

        /// <summary>
        /// Determines if the instance owner is permitted to be changed.
        /// </summary>
        public bool CanChangeInstanceOwner(IUserInfo newOwner)
        {
            // Owner is checked for null before any context is built, both here and in
            // ChangeInstanceOwner.
            Guard.ArgumentNotNull("newOwner", newOwner);

            WorkflowInstanceChangeOwnerOperationContext operationContext = new WorkflowInstanceChangeOwnerOperationContext(workflowInstance, newOwner);

            return CanExecuteOperation(operationContext);
        }

        /// <summary>
        /// Initiates the execution of change workflow instance owner.
        /// </summary>
        public void ChangeInstanceOwner(IUserInfo newOwner)
        {
            Guard.ArgumentNotNull("newOwner", newOwner);

            WorkflowInstanceChangeOwnerOperationContext operationContext = new WorkflowInstanceChangeOwnerOperationContext(workflowInstance, newOwner);

            ExecuteOperation(operationContext);
        }

        /// <summary>
        /// Determines if the instance is permitted to be changed the current stage.
        /// </summary>
        /// <param name="stage">The new workflow instance stage name.</param>
        public bool CanSetStage(string stage)
        {
            // A null or empty stage passes the stage policy, and running it clears the current
            // stage.
            WorkflowInstanceSetStageOperationContext operationContext = new WorkflowInstanceSetStageOperationContext(workflowInstance, stage);

            return CanExecuteOperation(operationContext);
        }

        /// <summary>
        /// Initiates the execution of change workflow instance stage.
        /// </summary>
        /// <param name="stage">The new workflow instance stage name.</param>
        public void SetStage(string stage)
        {
            WorkflowInstanceSetStageOperationContext operationContext = new WorkflowInstanceSetStageOperationContext(workflowInstance, stage);

            ExecuteOperation(operationContext);
        }


		/// <summary>
		/// Gets an executor for the workflow instance with the specified id, using the default workflow engine.
		/// </summary>
		public static WorkflowExecutor GetExecutor(long workflowInstanceId)
		{
			return GetExecutor(workflowInstanceId, WorkflowRuntime.Engine);
		}

		/// <summary>
		/// Gets an executor for the workflow instance with the specified id, using the specified workflow engine.
		/// </summary>
		public static WorkflowExecutor GetExecutor(long workflowInstanceId, IWorkflowEngine engine)
		{
			// The engine must provide IWorkflowExecutionService; GetServiceWithCheck is used to
			// fail when it is absent.
			return GetExecutor(engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId));
		}

		/// <summary>
		/// Wraps the given instance as is; nothing here looks it up or checks it.
		/// </summary>
		public static WorkflowExecutor GetExecutor(WorkflowInstance workflowInstance)
		{
			return new WorkflowExecutor(workflowInstance);
		}
    }
}
