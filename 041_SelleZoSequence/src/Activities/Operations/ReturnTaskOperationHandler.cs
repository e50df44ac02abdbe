/*
 * Returns a fetched queue task so it is no longer held by the fetching user. One shared handler
 * per context type is reached through Instance, since the constructor is private. Its policies run
 * the activity instance status policy, then ReturnTaskOperationPolicy, which requires a task
 * activity, a queue task, a fetched instance and enough permission. ExecuteActivity then calls
 * Return on the task instance and marks the activity instance modified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    internal sealed class ReturnTaskOperationHandler<T> : ActivityOperationHandler<T>
        where T : ActivityOperationContext
    {
        /// <summary>
        /// Built once per closed type T by the static initializer and shared by all callers of
        /// Instance.
        /// </summary>
        static readonly ReturnTaskOperationHandler<T> instance = new ReturnTaskOperationHandler<T>();

        private ReturnTaskOperationHandler()
        {
            var policies = new List<IOperationPolicy>();
            // The shared status policy is listed before the return-specific rules.
            policies.Add(ActivityInstanceStatusOperationPolicy<T>.Instance);
            policies.Add(new ReturnTaskOperationPolicy());

            this.policies = policies.AsReadOnly();
        }

        private ReadOnlyCollection<IOperationPolicy> policies;

        public override ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        internal static ReturnTaskOperationHandler<T> Instance
        {
            get { return instance; }
        }

        protected override void ExecuteActivity(T operationContext)
        {
            // The constraint only requires ActivityOperationContext, so T must also implement
            // ITaskOperationContext at run time or this cast throws.
            ITaskOperationContext context = (ITaskOperationContext)operationContext;
            ActivityInstance activityInstance = operationContext.ActivityInstance;
            TaskInstance taskInstance = context.TaskInstance;
            try
            {
                taskInstance.Return();
            }
            finally
            {
                // In finally so a failed Return still flags the instance as modified.
                activityInstance.SetModified();
            }
        }

        private class ReturnTaskOperationPolicy : IOperationPolicy
        {
            public bool CheckAccess(OperationContext context, ref Exception exception)
            {
                ITaskOperationContext taskOperationContext = (ITaskOperationContext)context;
                // The same context object is viewed both as the task context and as T to reach the
                // task and the activity instance.
                T operationContext = (T)context;
                TaskInstance taskInstance = taskOperationContext.TaskInstance;
                ActivityInstance activityInstance = operationContext.ActivityInstance;

                Type activityType = activityInstance.Activity.GetType();
                // IsAssignableFrom on the runtime type accepts any activity class implementing
                // ITaskActivity, including derived ones.
                if (!typeof(ITaskActivity).IsAssignableFrom(activityType))
                {
                    exception = ThrowUtilEx.FetchOperationOnNonTaskActivity(activityType);
                    return false;
                }

                if (!taskInstance.IsQueue)
                {
                    exception = ThrowUtilEx.ReturnOperationOnTaskWithoutQueue();
                    return false;
                }

                // Null or zero means not fetched; a return without a prior fetch is refused.
                if (activityInstance.FetchedById == null || activityInstance.FetchedById == 0)
                {
                    exception = ThrowUtilEx.ReturnOperationOnTaskWithoutFetch();
                    return false;
                }

                // Permission is read from the task's own activity instance and compared with the
                // current authenticated user's id.
                ActivityPermissionAccess permissionAccess = taskInstance.ActivityInstance.GetPermissionAccess();
                int userId = SecurityManager.CurrentAuthenticatedUser.UserId;
                // FullControl permits a return on any task. Resubmit permits it only on the
                // current user's own task. In both cases the fetcher must be the task's ToId, so a
                // task fetched by someone else is refused.
                if (permissionAccess == ActivityPermissionAccess.FullControl
                    || (permissionAccess == ActivityPermissionAccess.Resubmit && taskInstance.ToId == userId))
                {
                    if (activityInstance.FetchedById == taskInstance.ToId)
                    {
                        return true;
                    }
                }

                // Reached for lower permissions and whenever the fetcher differs from ToId, e.g.
                // FullControl with FetchedById 9 and ToId 7.
                exception = ThrowUtilEx.OperationOnActivityInstanceUnauthorizedAccess();
                return false;
            }
        }
    }
}
