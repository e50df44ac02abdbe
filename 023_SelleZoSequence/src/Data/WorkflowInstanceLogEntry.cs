using System;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// One logged action of a workflow instance as the execution data provider reads it back:
	/// what <c>LogWorkflowInstanceAction</c> wrote, and the sub-workflow instance that the logged
	/// activity instance started, if any.
	/// </summary>
	internal sealed class WorkflowInstanceLogEntry
	{
		/// <summary>
		/// Null for an action of the workflow instance itself.
		/// </summary>
		internal long? ActivityInstanceId { get; set; }

		/// <summary>
		/// The workflow instance started by the logged activity instance, or null.
		/// </summary>
		internal long? SubflowId { get; set; }

		internal string ActionKey { get; set; }

		internal object[] Arguments { get; set; }

		internal int PerformedById { get; set; }

		internal int PerformedByOriginalId { get; set; }

		internal DateTime Date { get; set; }
	}
}
