/*
 * Maps each listener activity to the execution context of the call it handled. The listener adds
 * entries, and the output and fault activities read them to reach that call's context.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Activities
{
    internal sealed class WebServiceListenerActivityExecutionState
    {
        #region Fields
        private Dictionary<Activity, ActivityExecutionContext> state;
        #endregion

        #region Constructors
        internal WebServiceListenerActivityExecutionState()
        {
            this.state = new Dictionary<Activity, ActivityExecutionContext>();
        }
        #endregion

        #region Methods
        internal void AddExecutionContext(ActivityExecutionContext ctx)
        {
            // Keys are activities, so adding the same activity twice throws ArgumentException
            // instead of replacing the earlier context.
            this.state.Add(ctx.Activity, ctx);
        }

        internal ActivityExecutionContext GetExecutionContext(Activity activity)
        {
            ActivityExecutionContext ctx;
            // When the activity is absent, TryGetValue leaves ctx null. Callers treat that null as
            // "input activity not processed".
            this.state.TryGetValue(activity, out ctx);
            return ctx;
        }
        #endregion
    }
}
