namespace SelleZo.Sequence.Operations
{
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// The <see cref="CompleteActivityOperationContext" /> class.
    /// </summary>
    internal sealed class CompleteActivityOperationContext : ActivityOperationContext
    {
        /// <summary>
        /// The callback delegate instance.
        /// </summary>
        private CompleteActivityOperationCallback callback;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompleteActivityOperationContext"/> class.
        /// </summary>
        /// <param name="handler">The <see cref="CompleteActivityOperationHandler"/> instance.</param>
        /// <param name="activityInstance">The <see cref="ActivityInstance"/> instance.</param>
        /// <param name="callback">The callback delegate instance.</param>
        /// <param name="forceRedirect">A value indicating whether redirect should be forced in case the current activity is a tool activity.</param>
        internal CompleteActivityOperationContext(CompleteActivityOperationHandler handler, ActivityInstance activityInstance, CompleteActivityOperationCallback callback, bool forceRedirect)
            : base(handler, activityInstance, true, forceRedirect)
        {
            // The callback may be null; the handler then skips it.
            this.callback = callback;
        }

        /// <summary>
        /// Gets the callback delegate instance.
        /// </summary>
        internal CompleteActivityOperationCallback Callback
        {
            get { return this.callback; }
        }
    }
}
