namespace SelleZo.Sequence.Operations
{
    using System;

    /// <summary>
    /// The <see cref="OperationPolicy{T}" /> class.
    /// </summary>
    /// <typeparam name="T">The <see cref="OperationContext" /> type.</typeparam>
    public abstract class OperationPolicy<T> : IOperationPolicy
        where T : OperationContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationPolicy{T}"/> class.
        /// </summary>
        protected OperationPolicy()
        {
        }

        /// <summary>
        /// Checks the access policy.
        /// </summary>
        /// <param name="operationContext">The <see cref="OperationContext" /> instance.</param>
        /// <param name="exception">The <see cref="Exception" /> instance.</param>
        /// <returns><see langword="true" /> - access granted; otherwise access denied.</returns>
        protected abstract bool CheckAccess(T operationContext, ref Exception exception);

        /// <summary>
        /// Checks the access policy.
        /// </summary>
        /// <param name="operationContext">The <see cref="OperationContext" /> instance.</param>
        /// <param name="exception">The <see cref="Exception" /> instance.</param>
        /// <returns><see langword="true" /> - access granted; otherwise access denied.</returns>
        bool IOperationPolicy.CheckAccess(OperationContext operationContext, ref Exception exception)
        {
            // A direct cast, so giving a policy a context of another type throws instead of
            // denying; CompositeOperationPolicy passes its context as is, so every policy inside
            // must accept that type.
            return this.CheckAccess((T)operationContext, ref exception);
        }
    }
}
