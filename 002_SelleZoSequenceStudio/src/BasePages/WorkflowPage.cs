/*
 * Resolves the page's workflow lazily from WorkflowId, falling back to the query string under
 * WorkflowIdKey, and grants access on design-time view rights. Changing WorkflowId drops a cached
 * workflow with a different id, so the next read loads the new one.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
	using System;
	using SelleZo.Sequence.Design.Security.AccessControl;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.Administration;

	public class WorkflowPage : AdministrationSecuredPage
	{
		private Guid workflowId = Guid.Empty;
		private bool workflowIdChanged;
		private Workflow workflow;

		public Guid WorkflowId
		{
			get
			{
				return this.workflowId;
			}

			set
			{
				// The flag is true only when the value really differs, so reassigning the current
				// id keeps the cached workflow.
				this.workflowIdChanged = this.workflowId != value;
				this.workflowId = value;
				if (this.workflowIdChanged)
				{
					this.OnWorkflowIdChanged();
				}
			}
		}

		public virtual Workflow Workflow
		{
			get
			{
				EnsureWorkflow();
				return this.workflow;
			}
		}

		public void RefreshWorkflow()
		{
			this.workflow = null;
			this.EnsureWorkflow();
		}

		protected virtual string WorkflowIdKey
		{
			get { return "workflowId"; }
		}

		private void OnWorkflowIdChanged()
		{
			if (this.workflow != null && this.workflow.Id != this.workflowId)
			{
				this.workflow = null;
			}
		}

		private void EnsureWorkflow()
		{
			if (this.workflow == null)
			{
				if (this.workflowId == Guid.Empty)
				{
					var workflowIdText = this.Request.QueryString[this.WorkflowIdKey];
					if (!string.IsNullOrEmpty(workflowIdText))
					{
						// Written to the field, bypassing the setter; new Guid throws on malformed
						// text.
						this.workflowId = new Guid(workflowIdText);
					}
				}

				if (this.workflowId != Guid.Empty)
				{
					this.workflow = WorkflowElementHelper.GetWorkflow(this.workflowId);
				}
			}
		}

		protected override bool IsAccessAllowed()
		{
			return base.HasDesignTimePermissions(this.Workflow, WorkflowDesignTimeAuthorizedActions.View);
		}
	}
}
