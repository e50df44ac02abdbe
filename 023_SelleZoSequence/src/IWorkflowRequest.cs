using System;
using System.Collections.Specialized;

namespace SelleZo.Sequence
{
	/// <summary>
	/// What a request to the explorer names: a workflow to start, or the workflow, activity or
	/// message instance to open (0 when not named), with the raw request values.
	/// </summary>
	public interface IWorkflowRequest
	{
		Guid WorkflowId { get; }

		long WorkflowInstanceId { get; }

		long ActivityInstanceId { get; }

		long MessageInstanceId { get; }

		NameValueCollection RawValues { get; }
	}
}
