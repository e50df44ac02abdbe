/*
 * Implements the change-owner operation. The context carries the new owner to the singleton
 * handler. The handler's only policy is a WorkflowAuthorizationPolicy for ModifyInstance. The base
 * action handler's Invoke runs Execute inside WorkflowInstance.ExecuteInternal, and Execute hands
 * the owner to ChangeOwnerInternal.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.SequenceTypes;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
    #region WorkflowInstanceChangeOwnerOperationContext

    internal sealed class WorkflowInstanceChangeOwnerOperationContext : WorkflowInstanceActionOperationContext
    {
        readonly IUserInfo newOwner;

        internal WorkflowInstanceChangeOwnerOperationContext(WorkflowInstance workflowInstance, IUserInfo newOwner)
            : base(WorkflowInstanceChangeOwnerOperationHandler.Instance, workflowInstance)
        {
            this.newOwner = newOwner;
        }

        internal IUserInfo NewOwner { get { return newOwner; } }
    }

    #endregion

    #region WorkflowInstanceChangeOwnerOperationHandler

    internal sealed class WorkflowInstanceChangeOwnerOperationHandler : WorkflowInstanceActionOperationHandler<WorkflowInstanceChangeOwnerOperationContext>
    {
        static readonly WorkflowInstanceChangeOwnerOperationHandler instance = new WorkflowInstanceChangeOwnerOperationHandler();

        private readonly ReadOnlyCollection<IOperationPolicy> policies;

        WorkflowInstanceChangeOwnerOperationHandler()
        {
            List<IOperationPolicy> policies = new List<IOperationPolicy>();

            // When ModifyInstance is not granted, WorkflowAuthorizationPolicy sets the
            // unauthorized-access exception even while the instance is executing. Other actions
            // are only refused when the instance is not executing.
            policies.Add(new WorkflowAuthorizationPolicy(WorkflowRuntimeAuthorizedActions.ModifyInstance));

            this.policies = policies.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies { get { return policies; } }

        internal static WorkflowInstanceChangeOwnerOperationHandler Instance { get { return instance; } }

        protected override void Execute(WorkflowInstanceChangeOwnerOperationContext operationContext)
        {
            // Runs inside ExecuteInternal, with the context's ForceRedirect and ThrowOnError
            // settings supplied by the base handler.
            operationContext.WorkflowInstance.ChangeOwnerInternal(operationContext.NewOwner);
        }
    }

    #endregion
}
