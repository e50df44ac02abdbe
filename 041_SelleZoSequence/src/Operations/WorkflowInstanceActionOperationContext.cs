/*
 * Abstract context for an operation on one workflow instance; it passes the handler and instance
 * to the base context and adds two settable flags, ForceRedirect and ThrowOnError.
 */
namespace SelleZo.Sequence.Operations
{
    abstract class WorkflowInstanceActionOperationContext : WorkflowOperationContext
    {
        /// <summary>
        /// Both flags stay false, the bool default.
        /// </summary>
        protected WorkflowInstanceActionOperationContext(IOperationHandler handler,  WorkflowInstance workflowInstance)
            : base(handler, workflowInstance)
        {
        }

        /// <summary>
        /// The flags are set after the base constructor runs.
        /// </summary>
        protected WorkflowInstanceActionOperationContext(IOperationHandler handler, WorkflowInstance workflowInstance, bool forceRedirect, bool throwOnError)
            : base(handler, workflowInstance)
        {
            this.ForceRedirect = forceRedirect;
            this.ThrowOnError = throwOnError;
        }

        internal bool ForceRedirect { get; set; }
        internal bool ThrowOnError { get; set; }
    }
}
