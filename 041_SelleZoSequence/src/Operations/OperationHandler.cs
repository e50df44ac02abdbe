namespace SelleZo.Sequence.Operations
{
    using System;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Utility.Collections;
    using System.Collections.ObjectModel;

    /// <summary>
    /// The <see cref="OperationHandler{T}" /> class.
    /// </summary>
    /// <typeparam name="T">The <see cref="OperationContext" /> type.</typeparam>
    public abstract class OperationHandler<T> : IOperationHandler
        where T : OperationContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationHandler{T}"/> class.
        /// </summary>
        protected OperationHandler()
        {
        }

        /// <summary>
        /// Gets the set of policies to apply.
        /// </summary>
        /// <value>A read-only collection of <see cref="IOperationPolicy"/> instances to apply.</value>
        public abstract ReadOnlyCollection<IOperationPolicy> Policies { get; }

        /// <summary>
        /// Invokes this operation.
        /// </summary>
        /// <param name="operationContext">The <see cref="T" /> instance.</param>
        protected abstract void Invoke(T operationContext);

        /// <summary>
        /// Invokes this operation.
        /// </summary>
        /// <param name="operationContext">The <see cref="OperationContext" /> instance.</param>
        /// <exception cref="InvalidOperationException">No access to the operation invocation without an <see cref="OperationExecutor">operation executor</see>.</exception>
        private void Invoke(OperationContext operationContext)
        {
            // Blocks calls that bypass OperationExecutor; the thrown exception carries no message.
            if (operationContext.Executor == null)
            {
                throw new InvalidOperationException();
            }

            // A context of the wrong type throws InvalidCastException here.
            this.Invoke((T)operationContext);
        }

        /// <summary>
        /// Invokes this operation.
        /// </summary>
        /// <param name="operationContext">The <see cref="OperationContext" /> instance.</param>
        void IOperationHandler.Invoke(OperationContext operationContext)
        {
            this.Invoke(operationContext);
        }
    }
}
