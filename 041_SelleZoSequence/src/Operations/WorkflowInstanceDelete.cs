/*
 * Implements the delete operation as a context and handler pair. The context is bound to the
 * singleton handler and holds the result. The handler's only policy denies access unless the
 * instance's AuthorizationContext reports CanDelete. Invoke calls WorkflowInstance.Delete and
 * stores the returned result on the context, where callers read it after executing the operation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
    #region WorkflowInstanceDeleteOperationContext

    internal sealed class WorkflowInstanceDeleteOperationContext : WorkflowOperationContext
    {
        /// <summary>
        /// Holds its default until the handler's Invoke runs, so reading Result before execution
        /// yields nothing.
        /// </summary>
        WorkflowInstanceDeleteResult result;

        internal WorkflowInstanceDeleteOperationContext(WorkflowInstance workflowInstance)
            : base(WorkflowInstanceDeleteOperationHandler.Instance, workflowInstance)
        {
        }

        public WorkflowInstanceDeleteResult Result { get { return result; } }

        internal void SetResult(WorkflowInstanceDeleteResult result)
        {
            this.result = result;
        }
    }

    #endregion

    #region WorkflowInstanceDeleteOperationHandler

    internal sealed class WorkflowInstanceDeleteOperationHandler : WorkflowOperationHandler<WorkflowInstanceDeleteOperationContext>
    {
        static readonly WorkflowInstanceDeleteOperationHandler instance;

        private static readonly ReadOnlyCollection<IOperationPolicy> policies;

        /// <summary>
        /// Creates the singleton and its fixed one-policy list once, when the type is first used.
        /// The list is read-only so callers cannot add policies.
        /// </summary>
        static WorkflowInstanceDeleteOperationHandler()
        {
            instance = new WorkflowInstanceDeleteOperationHandler();

            policies = new List<IOperationPolicy>
            {
                new WorkflowInstanceDeleteOperationPolicy()
            }.AsReadOnly();
        }

        WorkflowInstanceDeleteOperationHandler()
        {
        }

        /// <summary>
        /// Represents operation policies to be applied when attempting to execute the operation.
        /// </summary>
        public override ReadOnlyCollection<IOperationPolicy> Policies { get { return policies; } }

        internal static WorkflowInstanceDeleteOperationHandler Instance { get { return instance; } }

        protected override void Invoke(WorkflowInstanceDeleteOperationContext operationContext)
        {
            // The result of Delete is stored on the context so the caller can read it back after
            // the operation runs.
            operationContext.SetResult(operationContext.WorkflowInstance.Delete());
        }

        private class WorkflowInstanceDeleteOperationPolicy : IOperationPolicy
        {
            public bool CheckAccess(OperationContext context, ref Exception exception)
            {
                // Only the delete handler uses this policy, and its contexts are
                // WorkflowOperationContext instances, so the cast yields the targeted instance.
                if (!(context as WorkflowOperationContext).WorkflowInstance.AuthorizationContext.CanDelete)
				    exception = ThrowUtilEx.OperationOnWorkflowInstanceUnauthorizedAccess();

                // Also returns false when the caller passed in an exception that was already set.
                return exception == null;
            }
        }
    }

    #endregion
}
