/*
 * Returns a fetched activity instance when the context type has no task instance. A single handler
 * per T checks the shared activity status policy and then ReturnActivityOperationPolicy. When both
 * pass, ExecuteActivity calls Return on the activity instance. The policy mirrors the fetch policy
 * but requires the activity to be fetched rather than free.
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
    internal sealed class ReturnActivityOperationHandler<T> : ActivityOperationHandler<T>
        where T : ActivityOperationContext
    {
        static readonly ReturnActivityOperationHandler<T> instance = new ReturnActivityOperationHandler<T>();
        ReadOnlyCollection<IOperationPolicy> policies;

        ReturnActivityOperationHandler() : base()
        {
            List<IOperationPolicy> policylist = new List<IOperationPolicy>();
            policylist.Add(ActivityInstanceStatusOperationPolicy<T>.Instance);
            policylist.Add(new ReturnActivityOperationPolicy());
            this.policies = policylist.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        /// <summary>
        /// Gets the default instance of the handler.
        /// </summary>
        internal static ReturnActivityOperationHandler<T> Instance
        {
            get { return ReturnActivityOperationHandler<T>.instance; }
        }

        protected override void ExecuteActivity(T operationContext)
        {
            operationContext.ActivityInstance.Return();
        }

        class ReturnActivityOperationPolicy : IOperationPolicy
        {
            internal ReturnActivityOperationPolicy()
            {

            }

            /// <summary>
            /// Fails at the first unmet rule and sets exception. The rules are: a task activity
            /// type, an existing fetch, and native permission above Read.
            /// </summary>
            public bool CheckAccess(OperationContext context, ref Exception exception)
            {
                T activityContext = (T)context;
                ActivityInstance activityInstance = activityContext.ActivityInstance;

                Type activity_type = activityInstance.Activity.GetType();

                if (!typeof(ITaskActivity).IsAssignableFrom(activity_type))
                {
                    // The non-task case reports the same error that the fetch policy builds.
                    exception = ThrowUtilEx.FetchOperationOnNonTaskActivity(activity_type);
                    return false;
                }

                // GetValueOrDefault turns a null fetcher id into 0, so an instance that was never
                // fetched is refused just like one with id 0.
                if (activityInstance.FetchedById.GetValueOrDefault() == 0)
                {
                    exception = ThrowUtilEx.ReturnOperationOnActivityWithoutFetch();
                    return false;
                }

                // Same rule as fetch: Read and every level ordered below it are refused, by the
                // enum's order.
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
