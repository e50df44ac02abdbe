/*
 * Debugging state for one workflow instance. Breakpoints are fetched from Service using
 * WorkflowInstanceId, so both must be set before GetInstanceBreakPoints is called. A null Service
 * throws there.
 */
namespace SelleZo.Sequence.Diagnostics
{
	using System.Collections.Generic;

	using SelleZo.Sequence.Diagnostics;

	class DebuggedWorkflowInstance 
	{
		List<Link> executionCanceledLinks;

		internal DebuggedWorkflowInstance()
		{			
			this.executionCanceledLinks = new List<Link>();
		}

		internal long WorkflowInstanceId { get; set; }

		internal int UserId { get; set; }

		internal WorkflowInstance WorkflowInstance { get; set; }

        internal IWorkflowDebuggingService Service { get; set; }

        internal IEnumerable<InstanceBreakPoint> GetInstanceBreakPoints()
        {
            return Service.GetBreakPoints(WorkflowInstanceId);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers add to and remove from the
        /// instance's own canceled links.
        /// </summary>
        internal List<Link> ExecutionCanceledLinks { get { return this.executionCanceledLinks; } }
    }
}
