using System;
using System.Collections.Specialized;

namespace SelleZo.Sequence
{
	/// <summary>
	/// A request to the explorer kept for later (in view state): a copy of what another request
	/// named.
	/// </summary>
	[Serializable]
	public class WorkflowRequest : IWorkflowRequest
	{
		private readonly NameValueCollection rawValues;

		public WorkflowRequest(IWorkflowRequest request)
		{
			WorkflowId = request.WorkflowId;
			WorkflowInstanceId = request.WorkflowInstanceId;
			ActivityInstanceId = request.ActivityInstanceId;
			MessageInstanceId = request.MessageInstanceId;
			rawValues = request.RawValues == null ? new NameValueCollection() : new NameValueCollection(request.RawValues);
		}

		public Guid WorkflowId { get; }

		public long WorkflowInstanceId { get; }

		public long ActivityInstanceId { get; }

		public long MessageInstanceId { get; }

		public NameValueCollection RawValues
		{
			get { return rawValues; }
		}
	}
}
