/*
 * Base for pages that edit a workflow element named by the workflowId query value; the Workflow
 * property loads that workflow from the design service on first read and keeps it for later reads
 * on the same page instance.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
	using System;

	public abstract class WorkflowPageBase<T> : WorkflowElementPage<T>
		, IWorkflowPage
		where T: WorkflowElement
	{
		public const string WorkflowIdKey = "workflowId";

		private Workflow workflow;

		public virtual Workflow Workflow
		{
			get
			{
				this.EnsureWorkflow();
				return this.workflow;
			}
		}

		protected Guid WorkflowId
		{
			get
			{
				Guid workflowId = Guid.Empty;
				SelleZo.Sequence.Utility.GuidUtil.TryParse( this.Request.QueryString[ WorkflowIdKey ], out workflowId );
				return workflowId;
			}
		}

		private void EnsureWorkflow()
		{
			// Loaded at most once per page object; if GetWorkflow returns null, the next read asks
			// the service again.
			if ( this.workflow == null )
			{
				var svc = Runtime.WorkflowEngineExtensions.GetServiceWithCheck<SelleZo.Sequence.Runtime.IWorkflowDesignService>( this.Engine );
				this.workflow = svc.GetWorkflow( this.WorkflowId );
			}
		}
	}
}
