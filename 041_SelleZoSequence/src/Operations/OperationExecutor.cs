namespace SelleZo.Sequence.Operations
{
    using System;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// The <see cref="OperationExecutor" /> class.
    /// </summary>
    public abstract class OperationExecutor
    {
        /// <summary>
        /// The <see cref="IOperationInvoker"/> instance.
        /// </summary>
        private IOperationInvoker invoker;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationExecutor"/> class.
        /// </summary>
        protected OperationExecutor()
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="IOperationInvoker"/>.
        /// </summary>
        /// <value>An <see cref="IOperationInvoker"/> instance.</value>
        public IOperationInvoker Invoker
        {
            get { return this.invoker; }
            set { this.invoker = value; }
        }

        /// <summary>
        /// Determines whether this operation can be executed.
        /// </summary>
        /// <param name="operationContext">Operation context.</param>
        /// <returns><c>true</c> - execution access granted; otherwise, execution access denied.</returns>
        protected bool CanExecuteOperation(OperationContext operationContext)
        {
            Guard.ArgumentNotNull("operationContext", operationContext);

            Exception exception;
            // Convenience overload; the reason for a denial is discarded.
            return this.CanExecuteOperation(operationContext, out exception);
        }

        /// <summary>
        /// Determines whether the operation can be executed.
        /// </summary>
        /// <param name="operationContext">Operation context.</param>
        /// <param name="exception">The exception.</param>
        /// <returns><c>true</c> - if the operation can be executed; otherwise, operation access denied.</returns>
        protected bool CanExecuteOperation(OperationContext operationContext, out Exception exception)
        {
            Guard.ArgumentNotNull("operationContext", operationContext);

            exception = null;

            foreach (var policy in operationContext.Handler.Policies)
            {
                // Each policy starts with a fresh null slot, so one policy's error never leaks
                // into the next check.
                Exception innerException = null;
                if (!policy.CheckAccess(operationContext, ref innerException))
                {
                    // A policy that denies without giving a reason still yields an
                    // UnauthorizedAccessException.
                    exception = innerException ?? new UnauthorizedAccessException();

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        /// <param name="operationContext">The operation context.</param>
        protected void ExecuteOperation(OperationContext operationContext)
        {
            Guard.ArgumentNotNull("operationContext", operationContext);

            // Access is verified before the executor is attached, so a denied operation is never
            // invoked; the denial is wrapped as an access exception rather than an invocation one.
            this.VerifyAccess(operationContext);

            try
            {
                // Must come before invocation: OperationHandler throws InvalidOperationException
                // when no executor is set.
                operationContext.SetOperationExecutor(this);

                // A custom invoker replaces the direct handler call; it then decides whether the
                // handler runs.
                if (this.invoker != null)
                {
                    this.invoker.Invoke(operationContext);
                }
                else
                {
                    operationContext.Handler.Invoke(operationContext);
                }
            }
            catch (Exception e)
            {
                // Every failure, including errors thrown again from the execution, reaches callers
                // wrapped as an invocation exception.
                throw ThrowUtilEx.OperationInvocationException(e);
            }
        }

        /// <summary>
        /// Verifies the operation access.
        /// </summary>
        /// <param name="operationContext">The <see cref="OperationContext" /> instance.</param>
        /// <exception cref="UnauthorizedAccessException">operation access denied.</exception>
        /// <exception cref="Exception">Depends on the policy implementations.</exception>
        private void VerifyAccess(OperationContext operationContext)
        {
            Exception exception;
            if (!this.CanExecuteOperation(operationContext, out exception))
            {
                throw ThrowUtilEx.OperationAccessException(exception);
            }
        }
    }
}
