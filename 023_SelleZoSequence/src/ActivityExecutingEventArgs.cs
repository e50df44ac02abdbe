/*
 * Cancelable event data raised before an activity runs its instances. Setting Cancel makes
 * ExecuteInternal return without running any instance.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence
{
    public sealed class ActivityExecutingEventArgs : CancelEventArgs
    {
        private ActivityExecutionContext context;

        internal ActivityExecutingEventArgs(ActivityExecutionContext context)
        {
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

        public ActivityInstance CurrentInstance
        {
            get { return context.CurrentInstance; }
        }

        /// <summary>
        /// Returns the context's live to-execute list, not a copy, so a handler that adds or
        /// removes entries changes which instances the loop runs.
        /// </summary>
        public IList<ActivityInstance> Instances
        {
            get { return context.InstancesToExecute; }
        }
    }
}
