using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Provides data for the ActivityRedirecting event.
    /// </summary>
    public sealed class ActivityRedirectingEventArgs : CancelEventArgs
    {
        #region Fields

        private ActivityExecutionContext context;

        #endregion

        #region Constructors

        /// <summary>
        /// All view properties read through the context, so it must be non-null when the event is
        /// raised.
        /// </summary>
        internal ActivityRedirectingEventArgs(ActivityExecutionContext context)
        {
            this.context = context;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the execution context.
        /// </summary>
        /// <value>The execution context.</value>
        public ActivityExecutionContext Context
        {
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// Gets the activity owner instance.
        /// </summary>
        public WorkflowInstance WorkflowInstance
        {
            get
            {
                return this.context.WorkflowInstance;
            }
        }

        /// <summary>
        /// Gets the source instance.
        /// </summary>
        public ActivityInstance SourceInstance
        {
            get
            {
                return this.context.SourceInstance;
            }
        }

        /// <summary>
        /// Gets the current instance.
        /// </summary>
        public ActivityInstance CurrentInstance
        {
            get
            {
                return this.context.CurrentInstance;
            }
        }

        /// <summary>
        /// Gets the links.
        /// </summary>
        public IList<Link> Links
        {
            get
            {
                return this.context.Links;
            }
        }

        /// <summary>
        /// Gets the next redirect datetime.
        /// </summary>
        public DateTime NextRedirect
        {
            // The setter writes straight to the workflow instance, so a handler's change outlives
            // the event.
            get
            {
                return this.WorkflowInstance.NextRedirect;
            }
            set
            {
                this.WorkflowInstance.NextRedirect = value;
            }
        }

        #endregion
    }
}
