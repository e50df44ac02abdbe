namespace SelleZo.Sequence.Operations
{
    using System;

    /// <summary>
    /// Defines a set of methods which allow to expose an extra processing pipeline around the <see cref="IOperationHandler"/>.
    /// </summary>
    /// <typeparam name="T">The <see cref="OperationContext"/> type.</typeparam>
    public class OperationInvoker<T> : IOperationInvoker
        where T : OperationContext
    {
        /// <summary>
        /// Stored without a null check; a null delegate fails only when invoked.
        /// </summary>
        private Action<T> invoker;

        public OperationInvoker(Action<T> invoker)
        {
            this.invoker = invoker;
        }

        public void Invoke(T operationContext)
        {
            this.invoker(operationContext);
        }

        void IOperationInvoker.Invoke(OperationContext operationContext)
        {
            // A direct cast, so a context of the wrong type throws InvalidCastException.
            this.Invoke((T)operationContext);
        }
    }
}
