/*
 * Authorizes a task operation by comparing the permission level the user has on the task's
 * activity instance with a required level. Three shared presets cover read, read-and-write (mapped
 * to Resubmit) and full control; the internal constructor allows other levels.
 */
using System;

using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities
{
    public sealed class TaskAuthorizationPolicy : IOperationPolicy
    {
        public static readonly TaskAuthorizationPolicy Read = new TaskAuthorizationPolicy(ActivityPermissionAccess.Read);

        public static readonly TaskAuthorizationPolicy ReadAndWrite = new TaskAuthorizationPolicy(ActivityPermissionAccess.Resubmit);

        public static readonly TaskAuthorizationPolicy FullControl = new TaskAuthorizationPolicy(ActivityPermissionAccess.FullControl);

        /// <summary>
        /// Fixed at construction; the presets are shared, so the value is never changed afterwards.
        /// </summary>
        private ActivityPermissionAccess expectedPermissionAccess;

        internal TaskAuthorizationPolicy(ActivityPermissionAccess expectedPermissionAccess)
        {
            this.expectedPermissionAccess = expectedPermissionAccess;
        }

        public bool CheckAccess(OperationContext context, ref Exception exception)
        {
            ITaskOperationContext operationContext = (ITaskOperationContext)context;
            // Relies on the enum's numeric order: any level at or above the expected one passes,
            // anything below sets the exception.
            if (operationContext.TaskInstance.ActivityInstance.GetPermissionAccess() < expectedPermissionAccess)
            {
                exception = ThrowUtilEx.OperationOnTaskInstanceUnauthorizedAccess();
            }

            // The exception parameter must come in null, since an incoming non-null value also
            // makes the result false.
            return exception == null; // With no exception, is authorized
        }
    }
}
