/*
 * Event data raised once the execution loop has finished an activity's instances. Every property
 * other than Context reads through to the wrapped execution context, so each value reflects the
 * context's state at the moment it is read.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    public sealed class ActivityExecutedEventArgs : EventArgs
    {
        private ActivityExecutionContext context;

        internal ActivityExecutedEventArgs(ActivityExecutionContext context)
        {
            // The context is required because every other property dereferences it.
            Guard.ArgumentNotNull("context", context);
            this.context = context;
        }

        public ActivityExecutionContext Context
        {
            get { return context; }
        }

        public WorkflowInstance WorkflowInstance
        {
            get { return context.WorkflowInstance; }
        }

        public ActivityInstance SourceInstance
        {
            get { return context.SourceInstance; }
        }

        public IEnumerable<ActivityInstance> ExecutedInstances
        {
            get { return context.ExecutedInstances; }
        }
    }
}
