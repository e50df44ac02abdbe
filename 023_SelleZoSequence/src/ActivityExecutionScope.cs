/*
 * Sets the thread's ambient execution context when created and restores the prior one on Dispose.
 * Nested scopes therefore unwind in order when disposed in reverse.
 */
using System;

namespace SelleZo.Sequence
{
    public sealed class ActivityExecutionScope : IDisposable
    {
        private ActivityExecutionContext priorContext;

        public ActivityExecutionScope(ActivityExecutionContext context)
        {
            priorContext = ActivityExecutionContext.Current;
            ActivityExecutionContext.SetCurrent(context);
        }

        public void Dispose()
        {
            ActivityExecutionContext.SetCurrent(priorContext);
        }
    }
}
