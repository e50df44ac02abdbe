/*
 * Fetches an activity instance when the operation context type carries no task instance. One
 * handler exists per context type T, built once in a static field. Its two policies are checked in
 * list order: the shared activity status policy first, then FetchActivityOperationPolicy. If both
 * pass, ExecuteActivity calls Fetch on the activity instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    /// <summary>
    /// Provides the default operation handler for the ActivityOperationContext.
    /// </summary>
    /// <typeparam name="T">The type of the ActivityOperationContext.</typeparam>
    internal sealed class FetchActivityOperationHandler<T> : ActivityOperationHandler<T>
        where T : ActivityOperationContext
    {
        static readonly FetchActivityOperationHandler<T> instance = new FetchActivityOperationHandler<T>();
        ReadOnlyCollection<IOperationPolicy> policies;

        FetchActivityOperationHandler() : base()
        {
            List<IOperationPolicy> policylist = new List<IOperationPolicy>();
            policylist.Add(ActivityInstanceStatusOperationPolicy<T>.Instance);
            policylist.Add(new FetchActivityOperationPolicy());
            this.policies = policylist.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        /// <summary>
        /// Gets the default instance of the handler.
        /// </summary>
        internal static FetchActivityOperationHandler<T> Instance
        {
            get { return FetchActivityOperationHandler<T>.instance; }
        }

        protected override void ExecuteActivity(T operationContext)
        {
            operationContext.ActivityInstance.Fetch();
        }

        class FetchActivityOperationPolicy : IOperationPolicy
        {
            internal FetchActivityOperationPolicy()
            {

            }

            /// <summary>
            /// Checks run in order and stop at the first failure, which sets exception. The
            /// activity must be a task activity, it must not already be fetched, and the caller's
            /// native permission must rank above Read.
            /// </summary>
            public bool CheckAccess(OperationContext context, ref Exception exception)
            {
                T activityContext = (T)context;
                ActivityInstance activityInstance = activityContext.ActivityInstance;

                Type activity_type = activityInstance.Activity.GetType();

                if (!typeof(ITaskActivity).IsAssignableFrom(activity_type))
                {
	                exception = ThrowUtilEx.FetchOperationOnNonTaskActivity(activity_type);
                    return false;
                }

                // A null or zero fetcher id counts as not fetched; any positive id means the
                // instance is already held.
                if (activityInstance.FetchedById > 0)
                {
	                exception = ThrowUtilEx.TaskAlreadyFetched();	                
                    return false;
                }

                // Relies on the permission enum's order: Read and any level below it are refused.
                if (activityInstance.WorkflowInstance.AuthorizationContext.GetNativeActivityPermissionAccess(activityInstance) <= SelleZo.Sequence.Security.ActivityPermissionAccess.Read)
                {
	                exception = ThrowUtilEx.OperationOnActivityInstanceUnauthorizedAccess();
                    return false;
                }

                return true;
            }
        }
    }
}
