namespace SelleZo.Sequence.Operations
{
    using System;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Utility.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// The <see cref="CompositeOperationPolicy"/> class.
    /// </summary>
    public sealed class CompositeOperationPolicy : IOperationPolicy
    {
        private List<IOperationPolicy> polices;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeOperationPolicy"/> class.
        /// </summary>
        /// <param name="polices">The set of polices.</param>
        public CompositeOperationPolicy(IEnumerable<IOperationPolicy> polices)
        {
            // The sequence is copied, so later changes to the caller's collection have no effect;
            // a null argument throws from the list constructor.
            this.polices = new List<IOperationPolicy>(polices);
        }

        /// <summary>
        /// Checks the operation access.
        /// </summary>
        /// <param name="context">The <see cref="OperationContext" /> instance.</param>
        /// <param name="exception">The <see cref="Exception" /> instance.</param>
        /// <returns><see langword="true" /> - access granted; otherwise access denied.</returns>
        public bool CheckAccess(OperationContext context, ref Exception exception)
        {
            // Policies run in order and stop at the first denial; an empty set grants access.
            foreach (var policy in this.polices)
            {
                if (!policy.CheckAccess(context, ref exception))
                {
                    return false;
                }
            }

            // On success any exception a passing policy left behind is cleared.
            exception = null;

            return true;
        }
    }
}
