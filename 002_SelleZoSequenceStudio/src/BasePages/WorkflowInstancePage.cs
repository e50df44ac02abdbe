/*
 * Ties a workflow page to one workflow instance: once WorkflowInstanceId is set, the instance
 * loads lazily and its workflow replaces the page's own. Because Workflow is virtual, the
 * inherited design-time check in IsAccessAllowed runs against the instance's workflow.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
	using SelleZo.Sequence.Design.Security.AccessControl;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Security.AccessControl;

	public class WorkflowInstancePage : WorkflowPage
	{
		private long workflowInstanceId = -1;
		private bool workflowInstanceIdChanged;

		public override Workflow Workflow
		{
			get
			{
				// Until WorkflowInstanceId is set, the instance is null and the base resolution
				// from WorkflowId is used.
				if (this.WorkflowInstance != null)
				{
					Workflow result = this.WorkflowInstance.Workflow;
					return result;
				}

				return base.Workflow;
			}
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

		private WorkflowInstance workflowInstance;

		public virtual WorkflowInstance WorkflowInstance
		{
			get
			{
				if (this.workflowInstanceIdChanged)
				{
					// Setting the same id again keeps the cached instance: with id 42 loaded,
					// assigning 42 again skips the lookup.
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

		protected override bool IsAccessAllowed()
		{
			// Both checks run only when design-time access passes; a null instance denies access.
			return base.IsAccessAllowed()
				&& this.WorkflowInstance != null
				&& this.WorkflowInstance.AuthorizationContext.CheckAccess(WorkflowRuntimeAuthorizedActions.ViewInstance);
		}
	}
}
