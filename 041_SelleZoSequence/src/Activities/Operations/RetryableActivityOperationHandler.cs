using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    /// <summary>
    /// Provides the default operation handler for the RetryableActivityOperationContext.
    /// </summary>
    /// <typeparam name="T">The type of the RetryableActivityOperationContext.</typeparam>
    internal sealed class RetryableActivityOperationHandler<T> : OperationHandler<T>
        where T : OperationContext, IRetryableActivityOperationContext
    {
        /// <summary>
        /// One handler per context type, created at type initialization and shared by all callers.
        /// </summary>
        readonly static RetryableActivityOperationHandler<T> instance = new RetryableActivityOperationHandler<T>();
        
        ReadOnlyCollection<IOperationPolicy> policies;

        RetryableActivityOperationHandler()
            : base()
        {
            List<IOperationPolicy> policylist = new List<IOperationPolicy>();
            // Authorization runs before the state check, so an unauthorized caller is refused
            // whatever the activity state is.
            policylist.Add(new ActivityAuthorizationPolicy(WorkflowRuntimeAuthorizedActions.ModifyInstance));
            policylist.Add(RetryableActivityOperationPolicy.Instance);
            this.policies = policylist.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        /// <summary>
        /// Gets the default instance of the handler.
        /// </summary>
        internal static RetryableActivityOperationHandler<T> Instance
        {
            get { return RetryableActivityOperationHandler<T>.instance; }
        }

        /// <summary>
        /// Errors raised during re-execution are captured on the execution context and rethrown
        /// here, so the caller sees the failure.
        /// </summary>
        protected override void Invoke(T operationContext)
        {
            ActivityExecutionContext context = SelleZo.Sequence.ActivityExecutionContext.Create(operationContext.ActivityInstance, null);
            context.Execute(true);
            if (context.Error != null)
                throw context.Error;
        }

        class RetryableActivityOperationPolicy : IOperationPolicy
        {
            private static readonly RetryableActivityOperationHandler<T>.RetryableActivityOperationPolicy instance = new RetryableActivityOperationPolicy(); 

            private RetryableActivityOperationPolicy()
            {

            }

            internal static RetryableActivityOperationPolicy Instance
            {
                get { return instance; }
            }

            /// <summary>
            /// Retry is allowed only while the instance is still Pending and its result is Canceled.
            /// The cast assumes the concrete context type, so any other context that satisfies the
            /// constraint fails here.
            /// </summary>
            public bool CheckAccess(OperationContext operationContext, ref Exception exception)
            {
                RetryableActivityOperationContext context = (RetryableActivityOperationContext)operationContext;
                ActivityInstance activityInstance = context.ActivityInstance;

                return activityInstance.Status == ActivityInstanceStatus.Pending
                    && activityInstance.Result == ActivityInstanceResult.Canceled;
            }
        }
    }
}
