/*
 * Implements the redirect operation. The handler is typed on plain WorkflowOperationContext rather
 * than the action base, so Invoke calls Redirect directly without wrapping it in ExecuteInternal.
 * Its only policy checks ViewInstance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
    #region WorkflowInstanceRedirectOperationContext

    internal sealed class WorkflowInstanceRedirectOperationContext : WorkflowOperationContext
    {
        internal WorkflowInstanceRedirectOperationContext(WorkflowInstance workflowInstance)
            : base(WorkflowInstanceRedirectOperationHandler.Instance, workflowInstance)
        {
        }
    }

    #endregion

    #region WorkflowInstanceRedirectOperationHandler

    internal sealed class WorkflowInstanceRedirectOperationHandler : WorkflowOperationHandler<WorkflowOperationContext>
    {
        static readonly WorkflowInstanceRedirectOperationHandler instance = new WorkflowInstanceRedirectOperationHandler();

        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        WorkflowInstanceRedirectOperationHandler()
        {
            List<IOperationPolicy> policies = new List<IOperationPolicy>();

            // For ViewInstance, WorkflowAuthorizationPolicy raises the unauthorized-access
            // exception only when the instance is not executing. A denied check on an executing
            // instance therefore still passes.
            policies.Add(new WorkflowAuthorizationPolicy(WorkflowRuntimeAuthorizedActions.ViewInstance));

            this.policies = policies.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies { get { return policies; } }

        internal static WorkflowInstanceRedirectOperationHandler Instance { get { return instance; } }

        protected override void Invoke(WorkflowOperationContext operationContext)
        {
            operationContext.WorkflowInstance.Redirect();
        }
    }

    #endregion
}
