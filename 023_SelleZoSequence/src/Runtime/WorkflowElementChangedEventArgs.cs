/*
 * Event data naming the workflow elements affected by a change and the change action; a single
 * element is wrapped into a one-item array.
 */
namespace SelleZo.Sequence.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

	internal sealed class WorkflowElementChangedEventArgs : EventArgs
	{
        internal WorkflowElementChangedEventArgs(WorkflowElement workflowElement, WorkflowElementChangeAction action)
            : this(new[] { workflowElement }, action)
        {
        }

        internal WorkflowElementChangedEventArgs(IEnumerable<WorkflowElement> workflowElements, WorkflowElementChangeAction action)
        {
            // ToList takes a snapshot here, so later changes to the caller's sequence don't show;
            // a null sequence stays null.
            if (workflowElements != null)
                this.workflowElements = workflowElements.ToList();
			this.action = action;
		}

        internal WorkflowElementChangeAction Action
		{
			get
			{
				return this.action;
			}
		}

        internal IList<WorkflowElement> WorkflowElements
		{
			get
			{
                // Each call returns a new read-only copy, empty when null was passed, so handlers
                // can't alter the stored list.
                return 
                    this.workflowElements == null ? 
                        new List<WorkflowElement>().AsReadOnly() : 
                        new List<WorkflowElement>(this.workflowElements).AsReadOnly();
			}
		}
        
        readonly WorkflowElementChangeAction action;
        IEnumerable<WorkflowElement> workflowElements;
	}
}
