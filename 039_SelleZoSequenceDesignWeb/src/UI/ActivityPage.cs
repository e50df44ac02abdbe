/*
 * Resolves the activity a page edits from the activityId query-string value. Only a non-empty Guid
 * parsed from that value leads to a lookup through Workflow.GetActivity; in every other case
 * GetWorkflowElement returns null.
 */
using System;

using SelleZo.Sequence.WorkflowModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI
{
	public class ActivityPage : WorkflowPageBase<Activity>, IActivityPage
	{
		public const string ActivityIdKey = "activityId";

		public Activity Activity
		{
			get { return Host.WorkflowElement; }
		}

		protected Guid ActivityId
		{
			get 
			{
				Guid id = Guid.Empty;
				GuidUtil.TryParse(Request.QueryString[ActivityIdKey], out id);
				return id;
			}
		}

		protected override Activity GetWorkflowElement(IWorkflowDesignService service)
		{
			if (ActivityId != Guid.Empty)
				return Workflow.GetActivity(ActivityId);

			return null;
		}
	}
}
