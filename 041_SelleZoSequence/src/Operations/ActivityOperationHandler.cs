namespace SelleZo.Sequence.Operations
{
    using System;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Utility.Collections;

    /// <summary>
    /// The <see cref="ActivityOperationHandler{T}" /> class.
    /// </summary>
    /// <typeparam name="T">The <see cref="ActivityOperationContext" /> type.</typeparam>
    public abstract class ActivityOperationHandler<T> : OperationHandler<T>, IActivityExecutionHandler
        where T : ActivityOperationContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityOperationHandler{T}" /> class.
        /// </summary>
        protected ActivityOperationHandler()
        {
        }

        /// <summary>
        /// Invokes this operation.
        /// </summary>
        /// <param name="operationContext">The <see cref="OperationContext" /> instance.</param>
        /// <exception cref="ArgumentNullException">operationContext</exception>
        /// <exception cref="InvalidOperationException">
        /// No access to the operation invocation without an <see cref="OperationExecutor">operation executor</see>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <see cref="ActivityInstance" /> property is not specified in the <see cref="O:ActivityOperationContext" />, eg <see cref="P:ActivityOperationContext.ActivityInstance" />.
        /// </exception>
        protected sealed override void Invoke(T operationContext)
        {
            // When an execution context is already attached, the call is part of a running
            // execution and the activity runs directly; otherwise a new execution is started,
            // which later reaches ExecuteActivity through the interface.
            if (operationContext.ExecutionContext != null)
            {
                this.ExecuteActivity(operationContext);
            }
            else
            {
                var executionContext = ActivityExecutionContext.Create(operationContext.ActivityInstance, operationContext);
                executionContext.Execute(operationContext.ForceRedirect);

                // An error from the execution is not returned; it is thrown again so callers see
                // it as an exception.
                if (executionContext.Error != null)
                {
                    throw executionContext.Error;
                }
            }
        }

        /// <summary>
        /// Executes the activity.
        /// </summary>
        /// <param name="operationContext">The operation context.</param>
        protected abstract void ExecuteActivity(T operationContext);

        /// <summary>
        /// Determines whether this activity can be executed.
        /// </summary>
        /// <param name="operationContext">Operation context.</param>
        /// <param name="exception">The exception.</param>
        /// <returns><c>true</c> - execution access granted; otherwise, execution access denied.</returns>
        protected virtual bool CanExecuteActivity(T operationContext, ref Exception exception)
        {
            // Stops at the first failing policy; later policies do not run and the exception it
            // set is kept.
            foreach (var policy in this.Policies)
            {
                if (!policy.CheckAccess(operationContext, ref exception))
                {
                    return false;
                }
            }

            return true;
        }

        void IActivityExecutionHandler.ExecuteActivity(ActivityExecutionContext executionContext)
        {
            // A direct cast: input data of any other type throws here, unlike the soft check in
            // CanExecuteActivity.
            T operationContext = (T)executionContext.InputData;
            try
            {
                // The execution context is attached only for the duration of the call and always
                // cleared afterwards, so a reused context never keeps a stale one.
                operationContext.SetExecutionContext(executionContext);
                this.ExecuteActivity(operationContext);
            }
            finally
            {
                operationContext.SetExecutionContext(null);
            }
        }

        bool IActivityExecutionHandler.CanExecuteActivity(ActivityExecutionContext executionContext, ref Exception exception)
        {
            T operationContext = executionContext.InputData as T;
            // Input data of another type denies execution without setting an exception.
            if (operationContext != null)
            {
                try
                {
                    operationContext.SetExecutionContext(executionContext);
                    return this.CanExecuteActivity(operationContext, ref exception);
                }
                finally
                {
                    operationContext.SetExecutionContext(null);
                }
            }

            return false;
        }
    }
}
