namespace SelleZo.Sequence.Operations
{
    /// <summary>
    /// Provides a interface to handler the operation context.
    /// </summary>
    public abstract class WorkflowOperationHandler<T> : OperationHandler<T>
        where T : OperationContext
    {
        protected WorkflowOperationHandler() { }
    }

    /// <summary>
    /// Provides a interface to handler the workflow instance operation context.
    /// </summary>
    internal abstract class WorkflowInstanceActionOperationHandler<T> : WorkflowOperationHandler<T>
        where T : WorkflowInstanceActionOperationContext
    {
        internal WorkflowInstanceActionOperationHandler() { }

        protected abstract void Execute(T operationContext);

        /// <summary>
        /// Sealed so every action operation runs its Execute through the instance's ExecuteInternal
        /// with the context's redirect and throw flags.
        /// </summary>
        protected sealed override void Invoke(T operationContext)
        {
            operationContext.WorkflowInstance.ExecuteInternal(
                    delegate() { Execute(operationContext); },
                    operationContext.ForceRedirect,
                    operationContext.ThrowOnError
                );
        }
    }
}
