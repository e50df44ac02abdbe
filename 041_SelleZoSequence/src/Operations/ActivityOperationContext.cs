/*
 * Carries what a handler needs to run an operation on one activity instance: the instance, two
 * flags fixed at construction, and an execution context attached later through
 * SetExecutionContext. Until that call, ExecutionContext is null.
 */
namespace SelleZo.Sequence.Operations
{
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Context of an operation on one activity instance. The execution context is attached by
    /// ActivityOperationHandler only while the activity runs.
    /// </summary>
    public class ActivityOperationContext : OperationContext, IActivityOperationContext
    {
        private readonly ActivityInstance activityInstance;
        private readonly bool forceCloseActivity;
        private readonly bool forceRedirect;
        private ActivityExecutionContext executionContext;

        /// <summary>
        /// Both force flags default to false.
        /// </summary>
        public ActivityOperationContext(IOperationHandler handler, ActivityInstance activityInstance)
            : this(handler, activityInstance, false, false)
        {
        }

        public ActivityOperationContext(IOperationHandler handler, ActivityInstance activityInstance, bool forceCloseActivity, bool forceRedirect)
            : base(handler)
        {
            // The instance is checked with Guard before any field is set.
            Guard.ArgumentNotNull("activityInstance", activityInstance);

            this.activityInstance = activityInstance;
            this.forceCloseActivity = forceCloseActivity;
            this.forceRedirect = forceRedirect;
        }

        public ActivityInstance ActivityInstance
        {
            get { return this.activityInstance; }
        }

        public bool ForceCloseActivity
        {
            get { return this.forceCloseActivity; }
        }

        public bool ForceRedirect
        {
            get { return this.forceRedirect; }
        }

        public ActivityExecutionContext ExecutionContext
        {
            get { return this.executionContext; }
        }

        IActivityExecutionHandler IActivityOperationContext.Handler
        {
            // The base handler is cast with as, so this view is null when the handler does not
            // implement IActivityExecutionHandler.
            get { return this.Handler as IActivityExecutionHandler; }
        }

        internal void SetExecutionContext(ActivityExecutionContext executionContext)
        {
            // Nothing is checked here, so a later call replaces the context and passing null
            // detaches it.
            this.executionContext = executionContext;
        }
    }
}
