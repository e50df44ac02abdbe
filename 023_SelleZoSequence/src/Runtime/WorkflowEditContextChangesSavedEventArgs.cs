/*
 * Public event data carrying the submit options used when edit-context changes were saved; only
 * code in this assembly can create it.
 */
namespace SelleZo.Sequence.Runtime
{
    using System;

	public sealed class WorkflowEditContextChangesSavedEventArgs : EventArgs
	{
        internal WorkflowEditContextChangesSavedEventArgs(WorkflowEditContextSubmitOptions options)
		{
            this.options = options;
		}
        
        public WorkflowEditContextSubmitOptions Options
		{
			get
			{
                return this.options; 
			}
		}
        readonly WorkflowEditContextSubmitOptions options;
	}
}
