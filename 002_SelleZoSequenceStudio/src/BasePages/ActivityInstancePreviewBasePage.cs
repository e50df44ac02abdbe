/*
 * Previews one activity instance of a workflow run, and takes every id from the request before the
 * base pipeline starts. OnPreInit fills WorkflowInstanceId, ActivityInstanceId, WorkflowId and
 * ActivityId. The instance properties then load lazily through WorkflowElementHelper when first
 * read. IsAccessAllowed grants entry only when the loaded instance exists and both the design-time
 * and the runtime view checks pass.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
	using System;
	using SelleZo.Sequence.Design.Security.AccessControl;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Security.AccessControl;

	public class ActivityInstancePreviewBasePage : ActivityPage<Activity>
	{
		/// <summary>
		/// -1 means no instance id was supplied; while the change flag stays false,
		/// WorkflowInstance stays null.
		/// </summary>
		private long workflowInstanceId = -1;
		private bool workflowInstanceIdChanged;
		private WorkflowInstance workflowInstance;

		protected override void OnPreInit(EventArgs e)
		{
			long temp;
			if (this.Request["workflowInstanceId"] != null && long.TryParse(
				this.Request["workflowInstanceId"],
				out temp))
			{
				this.WorkflowInstanceId = temp;
				long versionTemp;
				// The activity instance id is read only when a valid workflow instance id was
				// given; an unparsable value is ignored and leaves the -1 default.
				if (long.TryParse(this.Request["activityInstanceId"], out versionTemp))
				{
					this.ActivityInstanceId = versionTemp;
				}
			}

			// Both ids are required: new Guid throws when either request value is missing or is
			// not a GUID.
			this.WorkflowId = new Guid(this.Request["workflowId"]);
			this.ActivityId = new Guid(this.Request["activityId"]);
			base.OnPreInit(e);
		}

		public long WorkflowInstanceId
		{
			get { return this.workflowInstanceId; }
			set
			{
				this.workflowInstanceId = value;
				this.workflowInstanceIdChanged = true;
			}
		}

		public virtual WorkflowInstance WorkflowInstance
		{
			get
			{
				if (this.workflowInstanceIdChanged)
				{
					if (this.workflowInstance == null || this.workflowInstance.Id != this.workflowInstanceId)
					{
						var result = WorkflowElementHelper.GetWorkflowInstance(this.workflowInstanceId);
						this.workflowInstance = result;
						this.workflowInstanceIdChanged = false;
					}
				}

				return this.workflowInstance;
			}
		}

		private long activityInstanceId = -1;
		private bool activityInstanceChanged;
		private ActivityInstance activityInstance;

		public long ActivityInstanceId
		{
			get { return this.activityInstanceId; }
			set
			{
				this.activityInstanceId = value;
				this.activityInstanceChanged = true;
			}
		}

		public ActivityInstance ActivityInstance
		{
			get
			{
				// Until ActivityInstanceId is set, returns null without a lookup.
				if (this.activityInstanceChanged)
				{
					this.activityInstance = WorkflowElementHelper.GetActivityInstance(this.activityInstanceId);
				}

				return this.activityInstance;
			}
		}

		/// <summary>
		/// A missing or unknown workflow instance id denies access by returning false.
		/// </summary>
		protected override bool IsAccessAllowed()
		{
			return this.WorkflowInstance != null
			&& this.HasDesignTimePermissions(
				this.WorkflowInstance.Workflow,
				WorkflowDesignTimeAuthorizedActions.View)
			&& this.WorkflowInstance.AuthorizationContext.CheckAccess(WorkflowRuntimeAuthorizedActions.ViewInstance);
		}
	}
}
