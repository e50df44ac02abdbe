namespace SelleZo.Sequence.Operations
{
    using System;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Utility.Collections;

    /// <summary>
    /// The <see cref="ActivityInstanceStatusOperationPolicy{T}" />  class.
    /// </summary>
    /// <typeparam name="T">The <see cref="ActivityOperationContext" /> type.</typeparam>
    internal sealed class ActivityInstanceStatusOperationPolicy<T> : OperationPolicy<T>
        where T : ActivityOperationContext
    {
        /// <summary>
        /// The <see cref="ActivityInstanceStatusOperationPolicy{T}" /> instance.
        /// </summary>
        private static readonly ActivityInstanceStatusOperationPolicy<T> instance = new ActivityInstanceStatusOperationPolicy<T>();

        /// <summary>
        /// Prevents a default instance of the <see cref="ActivityInstanceStatusOperationPolicy{T}"/> class from being created.
        /// </summary>
        private ActivityInstanceStatusOperationPolicy()
        {
        }

        /// <summary>
        /// Gets the static <see cref="ActivityInstanceStatusOperationPolicy{T}" /> instance.
        /// </summary>
        internal static ActivityInstanceStatusOperationPolicy<T> Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Checks the access policy.
        /// </summary>
        /// <param name="operationContext">The <see cref="ActivityOperationContext" /> instance.</param>
        /// <param name="exception">The <see cref="Exception" /> instance.</param>
        /// <returns><see langword="true" /> - access granted; otherwise access denied.</returns>
        protected override bool CheckAccess(T operationContext, ref Exception exception)
        {
            // Assumes ActivityInstance and its WorkflowInstance are non-null; no guard is done
            // here.
            var activityInstance = operationContext.ActivityInstance;
            var workflowInstance = activityInstance.WorkflowInstance;

            // Workflow-level states are checked before the activity's own status, so a completed
            // workflow reports its own error even when the activity is also completed.
            if (workflowInstance.Status == WorkflowInstanceStatus.Completed)
            {
                exception = ThrowUtilEx.OperationOnCompletedWorkflowInstance();

                return false;
            }

            if (workflowInstance.Status == WorkflowInstanceStatus.Aborted)
            {
                exception = ThrowUtilEx.OperationOnAbortedWorkflowInstance();

                return false;
            }

            // Statuses other than these three pass, including a running or not-yet-started
            // activity.
            if (activityInstance.Status == ActivityInstanceStatus.Completed)
            {
                exception = ThrowUtilEx.OperationOnCompletedActivityInstance();

                return false;
            }

            return true;
        }
    }
}
