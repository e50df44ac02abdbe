namespace SelleZo.Sequence.Operations
{
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Utility.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// The <see cref="CompleteActivityOperationHandler" /> class.
    /// </summary>
    internal sealed class CompleteActivityOperationHandler : ActivityOperationHandler<CompleteActivityOperationContext>
    {
        /// <summary>
        /// Built on the first read and then reused; the lazy set-up has no lock.
        /// </summary>
        private List<IOperationPolicy> policies;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompleteActivityOperationHandler" /> class.
        /// </summary>
        internal CompleteActivityOperationHandler()
        {
        }

        /// <summary>
        /// Gets the set of policies to apply.
        /// </summary>
        /// <value>A read-only collection of <see cref="IOperationPolicy"/> instances to apply.</value>
        public override System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> Policies
        {
            get
            {
                if (this.policies == null)
                {
                    this.policies = new List<IOperationPolicy>();
                    // Completion requires at least ReadAndWrite access.
                    // ActivityInstanceStatusOperationPolicy is not in this list.
                    this.policies.Add(ActivityAuthorizationPolicy.ReadAndWrite);
                }
                return this.policies.AsReadOnly();
            }
        }

        /// <summary>
        /// Executes the specified activity.
        /// </summary>
        /// <param name="operationContext">The operation context.</param>
        protected override void ExecuteActivity(CompleteActivityOperationContext operationContext)
        {
            ActivityInstance activityInstance = operationContext.ActivityInstance;
            try
            {
                // The callback runs before the status change, so OnComplete still sees the status
                // as it was before this operation.
                if (operationContext.Callback != null)
                {
                    operationContext.Callback(operationContext);
                }

                // Only a not yet executed instance (Created or Pending) is marked Executed; other
                // statuses are left unchanged.
                if (activityInstance.Status == ActivityInstanceStatus.Created || activityInstance.Status == ActivityInstanceStatus.Pending)
                {
                    activityInstance.SetStatus(ActivityInstanceStatus.Executed);
                }
            }
            finally
            {
                // Runs even when the callback throws, so the instance is always marked modified.
                activityInstance.SetModified();
            }
        }
    }
}
