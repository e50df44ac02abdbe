using System;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Operations
{
	/// <summary>
	/// Check workflow instance access rights. 
	/// If the argument is ActivityPermissionAccess, the check will be based on the overall permission accesses. 
	/// If the argument is a string identifying the authorized action, only the specified authorized action will be checked.
	/// </summary>
	public sealed class WorkflowAuthorizationPolicy : IOperationPolicy
    {
        /// <summary>
        /// Do check access in either a read, read-and-write, or full-control level.
        /// </summary>
        public static readonly WorkflowAuthorizationPolicy Read = new WorkflowAuthorizationPolicy(ActivityPermissionAccess.Read);

        /// <summary>
        /// Do check access in either a read, read-and-write, or full-control level.
        /// </summary>
        public static readonly WorkflowAuthorizationPolicy ReadAndWrite = new WorkflowAuthorizationPolicy(ActivityPermissionAccess.Resubmit);

        /// <summary>
        /// Do check access in either a read, read-and-write, or full-control level.
        /// </summary>
        public static readonly WorkflowAuthorizationPolicy FullControl = new WorkflowAuthorizationPolicy(ActivityPermissionAccess.FullControl);

        /// <summary>
        /// When built from an action string this stays at its enum default, and it is never read
        /// because a non-empty action takes the other branch.
        /// </summary>
        readonly ActivityPermissionAccess minPermissionAccess;
        readonly AuthorizedActionQualifiedName action;

        /// <summary>
        /// Initializes a new instance of WorkflowAuthorizationPolicy.
        /// </summary>
        public WorkflowAuthorizationPolicy(ActivityPermissionAccess minPermissionAccess)
        {
            this.minPermissionAccess = minPermissionAccess;
        }

        /// <summary>
        /// Initializes a new instance of WorkflowAuthorizationPolicy.
        /// </summary>
        public WorkflowAuthorizationPolicy(AuthorizedActionQualifiedName action)
        {
            this.action = action;
        }

        /// <summary>
        /// Indicates whether the operation of the associated context has rights to access the operation.
        /// </summary>
        public bool CheckAccess(OperationContext context, ref Exception exception)
        {
            // Any context that is not a workflow context passes unchecked, and the call returns
            // true unless an exception was already passed in.
            WorkflowOperationContext workflowContext = context as WorkflowOperationContext;

            if (workflowContext != null)
            {
                WorkflowInstance instance = workflowContext.WorkflowInstance;

                // Without an action the check falls back to comparing permission levels.
                if (action == null)
                {
                    ActivityPermissionAccess permissionAccess = instance.AuthorizationContext.PermissionAccess;
                    // This relies on the enum order rising from Read through ReadAndWrite to
                    // FullControl.
                    if (permissionAccess < minPermissionAccess)
                    {
                        // Lacking the level is forgiven while the instance is executing, unless
                        // full control is required.
                        if (minPermissionAccess == ActivityPermissionAccess.FullControl || !instance.IsExecuting)
                            exception = ThrowUtilEx.OperationOnWorkflowInstanceUnauthorizedAccess();
                    }
                }
                else
                {
                    if (!instance.AuthorizationContext.CheckAccess(action))
                    {
                        // The same allowance holds for a named action: a denied action passes
                        // while executing, except ModifyInstance, which is always enforced.
                        if (action == WorkflowRuntimeAuthorizedActions.ModifyInstance ||
                            !instance.IsExecuting)
                            exception = ThrowUtilEx.OperationOnWorkflowInstanceUnauthorizedAccess();
                    }
                }
            }

            // An exception already set by the caller makes this false even when this policy itself
            // allowed access.
            return exception == null;
        }
    }
}
