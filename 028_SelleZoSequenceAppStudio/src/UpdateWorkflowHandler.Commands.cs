using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Utility;
using System;
using System.Linq;

namespace SelleZo.Sequence.AppStudio
{
	/// <summary>
	/// The handler's commands that Page_Load names and the page does not hold (5, 6, 7, 9 and 14), written
	/// from the commands beside them: the same query-string parameters, edit contexts and wizard pop-ups.
	/// </summary>
	public partial class UpdateWorkflowHandler
	{
		/// <summary>
		/// Opens the link properties wizard for the edge, as the condition commands open theirs.
		/// </summary>
		private void EdgeProperties()
		{
			var diagramId = Request.QueryString["diagramId"] ?? Guid.Empty.ToString();

			this.Page.ClientScript.RegisterStartupScript(
				typeof(System.Web.UI.Page), "initialization",
				"<script type='text/javascript'> " +
				"var iWizHeight = 600; var iWizWidth = 800; var iWizTop = window.top.screen.availHeight/2 - 300; var iWizLeft = window.top.screen.availWidth/2 - 400; " +
				"window.open('Diagrams/LinkPropertiesWizard.aspx?edgeId=" + edgeId + "&diagramId=" + diagramId + "&workflowId=" + WorkflowId + "',null,'toolbar=no,location=no,directories=no,menubar=no,scrollbars=no,status=no,resizable=1,width=' + iWizWidth + ',height=' + iWizHeight + ',top=' + iWizTop + ',left=' + iWizLeft); </script>");
		}

		/// <summary>
		/// Deletes a container built from a diagram element template (elementId): its shape, the activities
		/// drawn in its diagram and that diagram.
		/// </summary>
		private void DeleteTemplate()
		{
			var elementId = new Guid(Request.QueryString["elementId"] ?? Guid.Empty.ToString());
			var diagramId = new Guid(Request.QueryString["diagramId"] ?? Guid.Empty.ToString());

			if (elementId == Guid.Empty)
			{
				return;
			}

			using (var editContext = DesignService.RequestEditContext(Workflow))
			{
				var workflow = (Workflow)editContext.RootWorkflowElement;
				var container = workflow.GetChildDiagram(diagramId).GetWorkflowDiagramElement(elementId) as ContainerWorkflowDiagramElement;

				if (container != null)
				{
					var containerDiagram = container.DiagramRef.Diagram;
					container.Diagram.Elements.Remove(container);

					if (containerDiagram != null)
					{
						foreach (var activityElement in containerDiagram.Elements.OfType<ActivityWorkflowDiagramElement>().ToList())
						{
							var activity = workflow.GetActivity(activityElement.ActivityRef.ToId);
							if (activity != null)
							{
								workflow.Activities.Remove(activity);
							}
						}

						workflow.Diagrams.Remove(containerDiagram);
					}

					editContext.SubmitChanges();
				}
			}
		}

		/// <summary>
		/// Adds an if/else activity with its shape on the diagram, at the given X and Y when there are.
		/// </summary>
		private void AddIfElseActivity()
		{
			var diagramId = new Guid(Request.QueryString["diagramId"] ?? Guid.Empty.ToString());

			using (var editContext = DesignService.RequestEditContext(Workflow))
			{
				var workflow = (Workflow)editContext.RootWorkflowElement;

				var ifElseActivity = new IfElseActivity();
				workflow.Activities.Add(ifElseActivity);

				var diagramElement = new ActivityWorkflowDiagramElement();
				diagramElement.ActivityRef.ToId = ifElseActivity.Id;

				if (Request.QueryString["X"] != null && Request.QueryString["Y"] != null)
				{
					diagramElement.PointX = (int)Convert.ToDouble(Request.QueryString["X"]);
					diagramElement.PointY = (int)Convert.ToDouble(Request.QueryString["Y"]);
				}

				workflow.GetChildDiagram(diagramId).Elements.AddActivityDiagramElement(diagramElement);

				editContext.SubmitChanges();
			}
		}

		/// <summary>
		/// Closes the designer's pop-up window; nothing of the workflow changes.
		/// </summary>
		private void CloseWindow()
		{
			this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "initialization", "<script type='text/javascript'> window.close(); </script>");
		}

		/// <summary>
		/// Deletes the comment shape (elementId) from the diagram, as DeleteSwimlane does a swimlane.
		/// </summary>
		private void DeleteComment()
		{
			var commentDiagramElementId = new Guid(Request.QueryString["elementId"] ?? Guid.Empty.ToString());
			var diagramId = new Guid(Request.QueryString["diagramId"] ?? Guid.Empty.ToString());

			if (commentDiagramElementId != Guid.Empty)
			{
				using (var editContext = DesignService.RequestEditContext(Workflow.GetChildDiagram(diagramId)))
				{
					var diagram = (WorkflowDiagram)editContext.RootWorkflowElement;
					var commentDiagramElement = diagram.Elements.OfType<CommentWorkflowDiagramElement>().FirstOrDefault(e => e.Id == commentDiagramElementId);

					if (commentDiagramElement != null)
					{
						diagram.Elements.Remove(commentDiagramElement);
						editContext.SubmitChanges();
					}
				}
			}
		}
	}
}
