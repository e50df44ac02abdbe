/*
 * Gives a workflow page a typed activity, resolved lazily from ActivityId or, when that is empty,
 * from the query string under ActivityIdKey. The activity is looked up inside the page's workflow
 * when one is loaded, and otherwise globally by id. Its own workflow then overrides the page's
 * Workflow.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
	using System;
	using System.Web.UI;
	using SelleZo.Sequence;
	using SelleZo.Sequence.Activities;
	using SelleZo.Sequence.Design.Web.UI;
	using Activity = SelleZo.Sequence.Activity;
	using Workflow = SelleZo.Sequence.Workflow;

	public class ActivityPage<T> : WorkflowPage, IActivityPage<T>
		where T : Activity
	{
		protected bool activityIdChanged;
		private Guid activityId = Guid.Empty;
		private T activity;

		public override Workflow Workflow
		{
			get { return this.Activity != null ? this.Activity.Workflow : base.Workflow; }
		}

		public virtual Guid ActivityId
		{
			get
			{
				return this.activityId;
			}

			set
			{
				this.activityId = value;
				this.activityIdChanged = true;
				// Dropping the cached activity makes the next Activity read fetch the new id.
				this.activity = null;
			}
		}

		public virtual T Activity
		{
			get
			{
				this.EnsureActivity();
				return this.activity;
			}
		}

		protected virtual string ActivityIdKey
		{
			get { return "activityId"; }
		}

		private void OnWorkflowIdChanged()
		{
			if (this.activity != null && this.activity.Id != this.activityId) this.activity = null;
		}

		private void EnsureActivity()
		{
			if (this.activity == null)
			{
				if (this.activityId == Guid.Empty)
				{
					var activityIdText = this.Request.QueryString[ActivityIdKey];
					if (!string.IsNullOrEmpty(activityIdText))
					{
						this.activityId = new Guid(activityIdText);
					}
				}

				// Uses base.Workflow because this.Workflow reads Activity, which would re-enter
				// this method while activity is still null. The cast to T throws if the found
				// activity is of another type.
				if (base.Workflow != null && this.activityId != Guid.Empty)
				{
					this.activity = (T)base.Workflow.GetActivity(this.activityId);
				}
				else if (this.activityId != Guid.Empty)
				{
					this.activity = (T)WorkflowElementHelper.GetActivity(this.activityId);
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			this.Page.ClientScript.RegisterHiddenField("__activityId", this.ActivityId.ToString());
			base.OnPreRender(e);
		}
	}
}
