/*
 * Event data that passes the submit options of an accepted edit-context change to handlers; the
 * options are fixed when the object is built.
 */
namespace SelleZo.Sequence.Runtime
{
    using System;

	internal sealed class WorkflowEditContextChangesAcceptedEventArgs : EventArgs
	{
		internal WorkflowEditContextChangesAcceptedEventArgs(WorkflowEditContextSubmitOptions options)
		{
            this.options = options;
		}

        internal WorkflowEditContextSubmitOptions Options
		{
			get
			{
				return this.options;
			}
		}
        readonly WorkflowEditContextSubmitOptions options;
	}
}
