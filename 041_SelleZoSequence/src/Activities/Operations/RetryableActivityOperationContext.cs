/*
 * Carries the activity instance that a retry handler checks and re-executes. A null instance is
 * rejected at construction, so the policies and Invoke can read it without a check.
 */
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    public sealed class RetryableActivityOperationContext : OperationContext, IRetryableActivityOperationContext
    {
        private readonly ActivityInstance activityInstance;
        public RetryableActivityOperationContext(ActivityInstance activityInstance, IOperationHandler handler)
            : base(handler)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);
            this.activityInstance = activityInstance;
        }

        public ActivityInstance ActivityInstance
        {
            get { return this.activityInstance; }
        }
    }
}
