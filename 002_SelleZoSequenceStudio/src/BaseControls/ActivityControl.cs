using System;
using System.Web.UI.WebControls;
using System.Web.UI;

using SelleZo.Sequence;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.BaseControls
{
	/// <summary>
	/// Activity control.
	/// </summary>
	public class ActivityControl : WorkflowControl, BasePages.IActivityPage<Activity>
	{
		/// <summary>
		/// The flag marks the cached activity as stale, so it is reloaded on the next read instead
		/// of on every read.
		/// </summary>
		private bool	activityIdChanged;
		private Guid	activityId = Guid.Empty;
		private Workflow workflow;
		private Activity activity;

		/// <summary>
		/// Returns the current selected <see cref="Workflow"/> based on the selected <see cref="Activity"/>.
		/// </summary>
		public override Workflow Workflow
		{
			get 
			{
				if (this.activity != null)
				{
					// The workflow is looked up on every read while an activity is loaded, so the
					// activity decides the workflow rather than WorkflowId.
					workflow = WfUtil.GetWorkflowByActivityId(Global.Engine, activity.Id);
				}
				else
				{
					// Until the Activity property has been read, the activity field stays null and
					// the base workflow lookup by WorkflowId is used.
					return base.Workflow;
				}

				return workflow;
			}
		}

		/// <summary>
		/// Gets or sets the activity identifier property.
		/// </summary>
		public Guid ActivityId
		{
			get
			{
				return activityId;
			}
			set
			{
				activityId = value;
				activityIdChanged = true; //The activity id property was changed.
			}
		}

		/// <summary>
		/// Gets the selected activity.
		/// </summary>
		public Activity Activity
		{
			get
			{
				if (activityIdChanged)
				{
					activity = WorkflowElementHelper.GetActivity(activityId);
					activityIdChanged = false;
				}
				return activity;
			}
		}
	}
}
