using System;

namespace SelleZo.Sequence.Runtime

{
    /// <summary>
    /// Provides data for the <see cref="WorkflowContext"/> events, indicating the initiating session.
    /// </summary>
    public sealed class WorkflowContextEventArgs : EventArgs
    {
        /// <summary>
        /// Holds whatever was passed to the constructor; null is not rejected here.
        /// </summary>
        private readonly WorkflowContext context;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowContextEventArgs"/> class.
        /// </summary>
        /// <param name="context">The <see cref="WorkflowContext"/> that initiated the event.</param>
        public WorkflowContextEventArgs(WorkflowContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Gets the <see cref="WorkflowContext"/> that initiated the event.
        /// </summary>
        public WorkflowContext Context
        {
            // Lets handlers tell which session raised the event when several share a handler.
            get { return this.context; }
        }
    }

}
