using System;
using System.Collections.Specialized;
using System.Web;

namespace SelleZo.Sequence.Client.Web
{
	/// <summary>
	/// The explorer request of an HTTP request: the query string's "workflowId",
	/// "workflowInstanceId", "activityInstanceId" and "messageInstanceId" (a missing or malformed
	/// value counts as not named); RawValues holds the query string's values.
	/// </summary>
	public class HttpWorkflowRequest : IWorkflowRequest
	{
		private readonly NameValueCollection rawValues;

		public HttpWorkflowRequest(HttpContext context)
		{
			rawValues = new NameValueCollection(context.Request.QueryString);

			Guid workflowId;
			Guid.TryParse(rawValues["workflowId"], out workflowId);
			WorkflowId = workflowId;
			WorkflowInstanceId = GetId("workflowInstanceId");
			ActivityInstanceId = GetId("activityInstanceId");
			MessageInstanceId = GetId("messageInstanceId");
		}

		public Guid WorkflowId { get; }

		public long WorkflowInstanceId { get; }

		public long ActivityInstanceId { get; }

		public long MessageInstanceId { get; }

		public NameValueCollection RawValues
		{
			get { return rawValues; }
		}

		private long GetId(string key)
		{
			long value;
			long.TryParse(rawValues[key], out value);
			return value;
		}
	}
}
