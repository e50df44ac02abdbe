/*
 * Hosts one WorkflowDiagramControl showing a single diagram of a workflow. The workflow and
 * diagram ids come from the query string, and an unparsable or missing value becomes Guid.Empty.
 * Access requires design-time View permission on the workflow. OnLoad hooks the control's
 * PreRender, and that handler loads the workflow again, selects the child diagram and adds
 * decorators. It also copies the display settings from the designer options onto the control.
 */
namespace SelleZo.Sequence.AppStudio.Diagrams
{
	using System;
	using System.Web;
    using SelleZo.Sequence.AppStudio.DesignerOption;
    using SelleZo.Sequence.Design.Security.AccessControl;
	using SelleZo.Sequence.Design.Services;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Diagrams.Web.UI;
	using SelleZo.Sequence.Security.AccessControl;
	using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.Runtime;

	public partial class WorkflowDiagramWrapper : SequencePage
	{
		/// <summary>
		/// Fetched lazily from the designer option service and cached for this page instance.
		/// </summary>
		private DesignerOptionServiceBase workflowDesigner;

		protected DesignerOptionServiceBase WorkflowDesigner
		{
			get
			{
				if (this.workflowDesigner == null)
				{
					this.workflowDesigner = this.GetService<IDesignerOptionServiceWrapper>().GetWorkflowDesigner();
				}

				return this.workflowDesigner;
			}
		}

		private WorkflowDesignerOptions DesignerOptions
		{
			get
			{
				// Null when no designer is returned or its options are not
				// WorkflowDesignerOptions; the pre-render handler dereferences the result, so
				// either case throws there.
				if (this.WorkflowDesigner == null)
				{
					return null;
				}

				return this.WorkflowDesigner.DesignerOptions as WorkflowDesignerOptions;
			}
		}

		internal Guid WorkflowId
		{
			get
			{
				Guid workflowId;
				return GuidUtil.TryParse(Request.QueryString["workflowId"], out workflowId) ? workflowId : Guid.Empty;
			}
		}

		internal Guid DiagramId
		{
			get
			{
				Guid diagramId;
				return GuidUtil.TryParse(Request.QueryString["diagramId"], out diagramId) ? diagramId : Guid.Empty;
			}
		}

		internal Guid DiagramContainerId
		{
			get
			{
				Guid diagramContainerId;
				return GuidUtil.TryParse(Request.QueryString["diagramContainerId"], out diagramContainerId) ? diagramContainerId : Guid.Empty;
			}
		}

		internal Guid ParentDiagramId
		{
			get
			{
				Guid parentDiagramId;
				return GuidUtil.TryParse(Request.QueryString["parentDiagramId"], out parentDiagramId) ? parentDiagramId : Guid.Empty;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			// Configuration is deferred to the control's PreRender, so it runs after load and
			// postback event handling.
			WorkflowDiagram.PreRender += OnWorkflowDiagramPreRender;

			base.OnLoad(e);
		}

		protected override bool IsAccessAllowed()
		{
            Workflow workflow = this.GetWorkflow();
            return this.HasDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.View);
		}

		private Workflow GetWorkflow()
		{
			return this.GetService<IWorkflowDefinitionService>().GetWorkflow(this.WorkflowId);
		}

		private void OnWorkflowDiagramPreRender(object sender, EventArgs e)
		{
			WorkflowDiagramControl diagramControl = this.WorkflowDiagram;
			// GetWorkflow queries the definition service on each call, so this loads the workflow
			// again after IsAccessAllowed did.
			Workflow workflow = this.GetWorkflow();
			WorkflowDiagram diagram = workflow.GetChildDiagram(DiagramId);

			diagramControl.Workflow = workflow;
			diagramControl.Diagram = diagram;

			WorkflowDesignerOptions options = this.DesignerOptions;

			diagramControl.DiagramDecorators.Add(new DesignTimeWorkflowDiagramDecorator(options, diagramControl));
			diagramControl.DiagramDecorators.Add(new CopyPasteWorkflowDiagramDecorator(diagramControl));

			diagramControl.ShowGridLines = options.ShowGridLines;
			diagramControl.ShowComments = options.DisplayComments;
			diagramControl.ShowSwimlanes = options.DisplaySwimlanes;
			diagramControl.ShowLabels = options.DisplayLabels;
			diagramControl.ShowDescription = options.DisplayActivityDescription;
			diagramControl.LinkStyle = options.LinkStyle;
			diagramControl.Zoom = options.Zoom;

			// The source-control decorator is added last, and only when the option is enabled.
			if (options.DisplaySourceControl)
			{
				diagramControl.DiagramDecorators.Add(new SourceControlDiagramDecorator(workflow, this.GetService<IWorkflowEngine>()));
			}
		}
	}
}
