namespace SelleZo.Sequence.Operations
{
    using System;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// The <see cref="OperationContext" /> class.
    /// </summary>
    public abstract class OperationContext
    {
        /// <summary>
        /// The <see cref="IOperationHandler" /> instance.
        /// </summary>
        private IOperationHandler handler;

        /// <summary>
        /// The <see cref="OperationExecutor" /> instance.
        /// </summary>
        private OperationExecutor executor;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationContext" /> class.
        /// </summary>
        /// <param name="handler">The <see cref="IOperationHandler" /> instance.</param>
        /// <exception cref="ArgumentNullException">handler</exception>
        protected OperationContext(IOperationHandler handler)
        {
            // The handler is required because OperationExecutor reads its Policies and invokes it.
            Guard.ArgumentNotNull("handler", handler);

            this.handler = handler;
        }

        /// <summary>
        /// Gets the <see cref="IOperationHandler" /> instance.
        /// </summary>
        public IOperationHandler Handler
        {
            get { return this.handler; }
        }

        /// <summary>
        /// Gets the <see cref="OperationExecutor" /> instance.
        /// </summary>
        internal OperationExecutor Executor
        {
            get { return this.executor; }
        }

        /// <summary>
        /// Sets the <see cref="Executor" /> instance.
        /// </summary>
        /// <param name="executor">The <see cref="OperationExecutor" /> instance.</param>
        internal void SetOperationExecutor(OperationExecutor executor)
        {
            // OperationHandler refuses to invoke until this is set, so only an executor can run an
            // operation.
            this.executor = executor;
        }
    }
}
