/*
 * Event data that hands handlers one workflow element; the constructor rejects null through Guard,
 * so WorkflowElement never returns null once an instance exists.
 */
using System;
using System.Security.Principal;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Utility;

namespace SelleZo.Sequence.Runtime
{
    public class WorkflowElementEventArgs : System.EventArgs
	{
		public WorkflowElementEventArgs(WorkflowElement workflowElement)
		{
            Guard.ArgumentNotNull("workflowElement", workflowElement);
            
			this.workflowElement = workflowElement;
		}

		public WorkflowElement WorkflowElement
		{
			get
			{           			
				return this.workflowElement;
			}
		}
        
        readonly WorkflowElement workflowElement;
	}
}
