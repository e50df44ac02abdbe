namespace SelleZo.Sequence.Operations
{
    using System;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Utility.Collections;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Security.AccessControl;

    /// <summary>
    /// The <see cref="ActivityAuthorizationPolicy"/> class.
    /// </summary>
    public sealed class ActivityAuthorizationPolicy : IOperationPolicy
    {
        /// <summary>
        /// The read-only access policy.
        /// </summary>
        public static readonly ActivityAuthorizationPolicy Read = new ActivityAuthorizationPolicy(ActivityPermissionAccess.Read);

        /// <summary>
        /// The read/write access policy.
        /// </summary>
        public static readonly ActivityAuthorizationPolicy ReadAndWrite = new ActivityAuthorizationPolicy(ActivityPermissionAccess.Resubmit);

        /// <summary>
        /// The full acces policy.
        /// </summary>
        public static readonly ActivityAuthorizationPolicy FullControl = new ActivityAuthorizationPolicy(ActivityPermissionAccess.FullControl);
        /// <summary>
        /// Only one of these is meaningful per instance: the string constructor leaves the minimum
        /// at its default value, and the enum constructor leaves action null.
        /// </summary>
        private readonly ActivityPermissionAccess minPermissionAccess;
        private readonly AuthorizedActionQualifiedName action;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityAuthorizationPolicy"/> class.
        /// </summary>
        /// <param name="minPermissionAccess">The minimum required <see cref="ActivityPermissionAccess"/>.</param>
        public ActivityAuthorizationPolicy(ActivityPermissionAccess minPermissionAccess)
        {
            this.minPermissionAccess = minPermissionAccess;
        }

        /// <summary>
        /// Builds a policy that checks a named action through the workflow authorisation context
        /// instead of a permission level.
        /// </summary>
        public ActivityAuthorizationPolicy(AuthorizedActionQualifiedName action)
        {
            this.action = action;
        }

        /// <summary>
        /// Verifies whether the policy is passed.
        /// </summary>
        /// <param name="context">The <see cref="OperationContext"/> instance.</param>
        /// <param name="exception">The <see cref="Exception"/> instance.</param>
        /// <returns><see langword="true"/>, if the policy is passed; otherwise, <see langword="false"/>.</returns>
        public bool CheckAccess(OperationContext context, ref Exception exception)
        {
            // Cleared first, so an error left by an earlier policy cannot carry over into this
            // result.
            exception = null;

            ActivityOperationContext activityContext = context as ActivityOperationContext;
            // A context that is not an activity context passes unchecked.
            if (activityContext != null)
            {
                var activityInstance = activityContext.ActivityInstance;

                // A given action takes precedence; the permission-level comparison applies
                // only when no action is given.
                if (this.action != null)
                {
                    if (!activityInstance.WorkflowInstance.AuthorizationContext.CheckAccess(this.action, activityInstance))
                    {
                        exception = ThrowUtilEx.OperationOnActivityInstanceUnauthorizedAccess();
                    }
                }
                else
                {
                    // Relies on the enum order: access below the minimum is denied, so
                    // ReadAndWrite rejects Read but accepts FullControl.
                    if (activityInstance.GetPermissionAccess() < this.minPermissionAccess)
                    {
                        exception = ThrowUtilEx.OperationOnActivityInstanceUnauthorizedAccess();
                    }
                }
            }

            // The result is derived from the exception, so denial and the error always agree.
            return exception == null;
        }
    }
}
