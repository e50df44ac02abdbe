using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    /// <summary>
    /// Provides the executor for retrying an activity instance.
    /// </summary>
    public sealed class RetryableActivityExecutor : OperationExecutor, IRetryableActivityExecutor
    {
        private readonly ActivityInstance activityInstance;
        /// <summary>
        /// One shared handler for every executor, taken from the factory's single instance.
        /// </summary>
        private readonly static OperationHandler<RetryableActivityOperationContext> handler = RetryableActivityOperationHandlerFactory.CreateRetryOperationHandler();

        /// <summary>
        /// Throws on a null activity instance, so the retry methods never see null.
        /// </summary>
        public RetryableActivityExecutor(ActivityInstance activityInstance)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);
            this.activityInstance = activityInstance;
        }

        /// <summary>
        /// Determines whether the activity instance can be retried.
        /// </summary>
        /// <returns>True if the activity instance can be retried, otherwise false.</returns>
        public bool CanRetry()
        {
            // Runs the handler's policies without executing, so a failed check reports false
            // rather than throwing.
            return CanExecuteOperation(new RetryableActivityOperationContext(activityInstance, handler));
        }

        /// <summary>
        /// Retries (again) the current activity.
        /// </summary>
        public void Retry()
        {
            // Checks the same policies first and then re-executes the activity.
            ExecuteOperation(new RetryableActivityOperationContext(activityInstance, handler));
        }
    }
}
