namespace SelleZo.Sequence.Operations
{
    using System;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// The <see cref="ActivityExecutor" /> class.
    /// </summary>
    public abstract class ActivityExecutor : OperationExecutor
    {
        /// <summary>
        /// The <see cref="CompleteActivityOperationHandler" /> instance.
        /// </summary>
        private static CompleteActivityOperationHandler completeHandler;

        /// <summary>
        /// The <see cref="ActivityInstance" /> instance.
        /// </summary>
        private readonly ActivityInstance activityInstance;

        /// <summary>
        /// Initializes static members of the <see cref="ActivityExecutor"/> class.
        /// </summary>
        static ActivityExecutor()
        {
            // One handler is shared by all executors, and its lazily built policy list is shared
            // with it.
            completeHandler = new CompleteActivityOperationHandler();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityExecutor" /> class.
        /// </summary>
        /// <param name="activityInstance">The <see cref="ActivityInstance" /> instance.</param>
        protected ActivityExecutor(ActivityInstance activityInstance)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);

            this.activityInstance = activityInstance;
        }

        /// <summary>
        /// Gets the <see cref="ActivityInstance" /> instance.
        /// </summary>
        public ActivityInstance ActivityInstance
        {
            get { return this.activityInstance; }
        }

        /// <summary>
        /// Determines whether this activity can be completed.
        /// </summary>
        /// <returns><see langword="true" /> - access granted; otherwise access denied.</returns>
        public virtual bool CanComplete()
        {
            // A plain ActivityOperationContext is used for the check, while Complete builds a
            // CompleteActivityOperationContext; policies see different context types in the two
            // cases.
            var operationContext = new ActivityOperationContext(completeHandler, this.ActivityInstance);

            return CanExecuteOperation(operationContext);
        }

        /// <summary>
        /// Completes this activity instance.
        /// </summary>
        public virtual void Complete()
        {
            // Completing without arguments always forces a redirect.
            this.Complete(true);
        }

        /// <summary>
        /// Completes this activity instance.
        /// </summary>
        /// <param name="forceRedirect">
        /// A value indicating whether redirect should be forced in case the current activity 
        /// is a tool activity.
        /// </param>
        /// <exception cref="ArgumentException">
        /// The <see cref="ActivityInstance" /> property is not specified in the context - <see cref="O:ActivityOperationContext" />, eg <see cref="P:ActivityOperationContext.ActivityInstance" />.
        /// </exception>
        public virtual void Complete(bool forceRedirect)
        {
            // OnComplete is passed as the callback, so subclass code runs within the completion
            // operation after access has been verified.
            var operationContext = new CompleteActivityOperationContext(completeHandler, this.ActivityInstance, this.OnComplete, forceRedirect);

            ExecuteOperation(operationContext);
        }

        /// <summary>
        /// Invoke custom code before any other operation executed.
        /// </summary>
        /// <param name="context">The <see cref="ActivityOperationContext"/> instance.</param>
        protected virtual void OnComplete(ActivityOperationContext context)
        {
        }
    }
}
