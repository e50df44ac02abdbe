/*
 * Fetches the task instance behind a task operation context; the factory picks this handler when
 * the context type implements ITaskOperationContext. One shared handler per T applies the activity
 * status policy and then FetchTaskOperationPolicy. When both allow it, ExecuteActivity fetches the
 * task and marks the activity instance modified. Compared with the activity fetch policy, this
 * policy adds a queue requirement and a per-user permission rule.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Activities.Operations
{
    /// <summary>
    /// Provides the default operation handler for the ActivityOperationContext.
    /// </summary>
    /// <typeparam name="T">The type of the ActivityOperationContext.</typeparam>
    internal sealed class FetchTaskOperationHandler<T> : ActivityOperationHandler<T>
        where T : ActivityOperationContext 
    {
        static readonly FetchTaskOperationHandler<T> instance = new FetchTaskOperationHandler<T>();
        System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> policies;

        FetchTaskOperationHandler() : base()
        {
            List<IOperationPolicy> policylist = new List<IOperationPolicy>();
            policylist.Add(ActivityInstanceStatusOperationPolicy<T>.Instance);
            policylist.Add(new FetchTaskOperationPolicy());
            this.policies = policylist.AsReadOnly();
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        /// <summary>
        /// Gets the default instance of the handler.
        /// </summary>
        internal static FetchTaskOperationHandler<T> Instance
        {
            get { return FetchTaskOperationHandler<T>.instance; }
        }

        protected override void ExecuteActivity(T operationContext)
        {
            // The constraint allows any ActivityOperationContext, so this cast throws for a T
            // without ITaskOperationContext. The factory only hands this handler to such types.
            ITaskOperationContext taskcontext = (ITaskOperationContext)operationContext;

            ActivityInstance activityInstance = operationContext.ActivityInstance;
            TaskInstance taskInstance = taskcontext.TaskInstance;
            try
            {
                taskInstance.Fetch();
            }
            finally
            {
                // Runs in finally so the activity instance is flagged modified even when Fetch
                // throws.
                activityInstance.SetModified();
            }
        }

        class FetchTaskOperationPolicy : IOperationPolicy
        {

            internal FetchTaskOperationPolicy()
            {

            }

            /// <summary>
            /// Checks stop at the first failure, which sets exception. The activity must be a task
            /// activity, the task must have IsQueue set, and the activity must not be fetched
            /// already.
            /// </summary>
            public bool CheckAccess(OperationContext context, ref Exception exception)
            {
                T activityContext = (T)context;
                ITaskOperationContext taskContext = (ITaskOperationContext)activityContext;
                TaskInstance messageInstance = taskContext.TaskInstance;
                ActivityInstance activityInstance = activityContext.ActivityInstance;

                Type activity_type = activityInstance.Activity.GetType();

                if (!typeof(ITaskActivity).IsAssignableFrom(activity_type))
                {
	                exception = ThrowUtilEx.FetchOperationOnNonTaskActivity(activity_type);
                    return false;
                }

                // Tasks with IsQueue false are refused before the fetch state is looked at.
                if (!messageInstance.IsQueue)
                {
					exception = ThrowUtilEx.FetchOperationOnTaskWithoutQueue();
                    return false;
                }

                if (activityInstance.FetchedById > 0)
                {
					exception = ThrowUtilEx.TaskAlreadyFetched();	
                    return false;
                }

                ActivityPermissionAccess permissionAccess = activityInstance.GetPermissionAccess();

                // Example: with Resubmit access and a task whose ToId is 7, user 7 may fetch it
                // and user 8 gets the unauthorized error; with FullControl, both may fetch it.
                int authUser = SecurityManager.CurrentAuthenticatedUser.UserId;

                // FullControl permits claiming any task. Resubmit permits it only when the task
                // is addressed to the signed-in user. Other access levels are refused.
                if (permissionAccess == ActivityPermissionAccess.FullControl || (permissionAccess == ActivityPermissionAccess.Resubmit && messageInstance.ToId == authUser))
                {
                    return true;
                }

                exception = ThrowUtilEx.OperationOnActivityInstanceUnauthorizedAccess();
                return false;
            }
        }
    }

}
