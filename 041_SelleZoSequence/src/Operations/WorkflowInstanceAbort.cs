/*
 * Implements the abort operation as a context and handler pair. The context is bound to the
 * singleton handler and holds the result. The handler's only policy denies access unless the
 * instance's AuthorizationContext reports CanAbort. Invoke calls WorkflowInstance.Abort and stores
 * what it returns on the context, where callers read it after executing the operation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
    #region WorkflowInstanceAbortOperationContext

    internal sealed class WorkflowInstanceAbortOperationContext : WorkflowOperationContext
    {
        /// <summary>
        /// Stays at its default until the handler's Invoke runs, so reading Result before execution
        /// yields nothing.
        /// </summary>
        WorkflowInstanceAbortResult result;

        internal WorkflowInstanceAbortOperationContext(WorkflowInstance workflowInstance)
            : base(WorkflowInstanceAbortOperationHandler.Instance, workflowInstance)
        {
        }

        public WorkflowInstanceAbortResult Result { get { return result; } }

        internal void SetResult(WorkflowInstanceAbortResult result)
        {
            this.result = result;
        }
    }

    #endregion

    #region WorkflowInstanceAbortOperationHandler

    internal sealed class WorkflowInstanceAbortOperationHandler : WorkflowOperationHandler<WorkflowInstanceAbortOperationContext>
    {
        static readonly WorkflowInstanceAbortOperationHandler instance;

        private static readonly ReadOnlyCollection<IOperationPolicy> policies;

        /// <summary>
        /// Both singletons are built once, when the type is first used. The policy list is wrapped
        /// read-only so callers cannot change it.
        /// </summary>
        static WorkflowInstanceAbortOperationHandler()
        {
            instance = new WorkflowInstanceAbortOperationHandler();

            policies = new List<IOperationPolicy>
            {
                new WorkflowInstanceAbortOperationPolicy()
            }.AsReadOnly();
        }

        WorkflowInstanceAbortOperationHandler()
        {
        }

        /// <summary>
        /// Represents operation policies to be applied when attempting to execute the operation.
        /// </summary>
        public override ReadOnlyCollection<IOperationPolicy> Policies { get { return policies; } }

        internal static WorkflowInstanceAbortOperationHandler Instance { get { return instance; } }

        protected override void Invoke(WorkflowInstanceAbortOperationContext operationContext)
        {
            // The instance's Abort result is stored on the context so the caller that started the
            // operation can read it back.
            operationContext.SetResult(operationContext.WorkflowInstance.Abort());
        }

        private class WorkflowInstanceAbortOperationPolicy : IOperationPolicy
        {
            public bool CheckAccess(OperationContext context, ref Exception exception)
            {
                // This policy is attached only to the abort handler, whose contexts are
                // WorkflowOperationContext instances, so the cast yields a context with an
                // instance.
                if (!(context as WorkflowOperationContext).WorkflowInstance.AuthorizationContext.CanAbort)
				    exception = ThrowUtilEx.OperationOnWorkflowInstanceUnauthorizedAccess();

                // Also returns false when the caller passed in an exception that was already set.
                return exception == null;
            }
        }
    }

    #endregion
}
