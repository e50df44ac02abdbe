/*
 * Changes the kind of a link that leaves an if/else activity: success, failure or normal.
 * Page_Load reads the current kind and the element, edge and diagram ids from the query string,
 * and on first load checks the matching radio button. Save works inside a design-service edit
 * context. It resolves the target activity, removes the old link or links, adds a replacement from
 * the activity given by edgeId, and repoints IfTrueLink or ElseLink at it. It then submits and
 * publishes SelectedLinkType and NewLinkId, which the hosting wizard reads after calling Save.
 */
namespace SelleZo.Sequence.AppStudio.Diagrams
{
	using System;
	using System.Linq;
	using SelleZo.Sequence.Activities;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Diagrams;
	using SelleZo.Sequence.Runtime;

	public partial class LinkPropertiesDetails : SequenceUserControl
	{
		/// <summary>
		/// Kind the dialog opened with, taken from edgeType: 1 success, 2 failure, 3 normal, and 0
		/// when the parameter is absent.
		/// </summary>
		private int linkType;
		private Guid elementId;
		/// <summary>
		/// Used as the id of the IfElseActivity at the source end of the link, while elementId
		/// names the diagram element at the target end.
		/// </summary>
		private Guid edgeId;
		private Guid diagramId;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Missing parameters fall back to "0" and the empty Guid string, but a present,
			// malformed value makes int.Parse or the Guid constructor throw FormatException.
			this.linkType = int.Parse(this.Request.QueryString["edgeType"] ?? "0");
			this.elementId = new Guid(this.Request.QueryString["elementId"] ?? Guid.Empty.ToString());
			this.edgeId = new Guid(this.Request.QueryString["edgeId"] ?? Guid.Empty.ToString());
			this.diagramId = new Guid(this.Request.QueryString["diagramId"] ?? Guid.Empty.ToString());
			// Radios are preset only on the first request, so on postback the user's posted choice
			// is not overwritten before Save reads it.
			if (!this.IsPostBack)
			{
				if (this.linkType == 1)
				{
					this.rdoSuccess.Checked = true;
				}
				else if (this.linkType == 2)
				{
					this.rdoFailure.Checked = true;
				}
			}
		}

		public void Save()
		{
			// Created before the edit context so its Id can be used for the diagram element and
			// for NewLinkId after the block; linkType 3 uses newNormalLink instead.
			var newLink = new Link();
			// All edits below are committed by context.SubmitChanges at the end of this block.
			using (var context = this.DesignService.RequestEditContext(this.Workflow))
			{
				var workflow = (Workflow)context.RootWorkflowElement;
				WorkflowDiagramElement elementContainer = workflow.GetChildDiagram(this.diagramId)
					.GetWorkflowDiagramElement(this.elementId);

				// The target defaults to the element itself; for a container element it is
				// replaced by the container's start activity id.
				Guid actionId = this.elementId;
				if (elementContainer is ContainerWorkflowDiagramElement)
				{
					// When the container yields no start activity, Save returns before
					// SubmitChanges, so nothing is committed and NewLinkId keeps its earlier
					// value.
					if (!((ContainerWorkflowDiagramElement)elementContainer).TryGetStartActivityId(out actionId))
					{
						return;
					}
				}

				// Success maps to 1, failure to 2, neither to 3. Example: opened with linkType 1,
				// rdoFailure checked, gives 2, so the first case turns the true link into an else
				// link.
				this.SelectedLinkType = this.rdoSuccess.Checked ? 1 : this.rdoFailure.Checked ? 2 : 3;

				IfElseActivity ifelseActivity;
				Activity targetActivity;
				Link link;

				// Outer switch on the old kind, inner tests on the new one; when they are equal no
				// branch runs, no link is added or removed, and NewLinkId still receives the new
				// link's id.
				switch (this.linkType)
				{
					// Both branches dereference the as-cast IfElseActivity and its IfTrueLink
					// without checks, so edgeId must name an IfElseActivity whose true link is
					// set.
					case 1:
						if (this.SelectedLinkType == 2)
						{
							targetActivity = workflow.GetActivity(actionId);
							ifelseActivity = workflow.GetActivity(this.edgeId) as IfElseActivity;
							// The old link's drawn element is copied for the new id while the old
							// link is still in workflow.Links, before it is removed.
							this.UpdateLinkDiagramElementReference(workflow, ifelseActivity.IfTrueLink.Link, newLink.Id);
							workflow.Links.Remove(ifelseActivity.IfTrueLink.Link);
							if (ifelseActivity.ElseLink != null && ifelseActivity.ElseLink.Link != null)
							{
								workflow.Links.Remove(ifelseActivity.ElseLink.Link);
							}

							newLink.TargetActivityId = actionId;
							newLink.SourceActivityId = this.edgeId;
							newLink.RedirectMode = WorkflowRedirectMode.Last;
							// Pointing ElseLink at the new link makes it the failure branch; the
							// normal branch below sets neither reference.
							ifelseActivity.ElseLink = new LinkReference(newLink.Id);
							workflow.Links.Add(newLink);
						}

						if (this.SelectedLinkType == 3)
						{
							targetActivity = workflow.GetActivity(actionId);
							ifelseActivity = workflow.GetActivity(this.edgeId) as IfElseActivity;
							this.UpdateLinkDiagramElementReference(workflow, ifelseActivity.IfTrueLink.Link, newLink.Id);
							workflow.Links.Remove(ifelseActivity.IfTrueLink.Link);
							if (ifelseActivity.ElseLink != null && ifelseActivity.ElseLink.Link != null)
							{
								workflow.Links.Remove(ifelseActivity.ElseLink.Link);
							}

							newLink.TargetActivityId = actionId;
							newLink.SourceActivityId = this.edgeId;
							newLink.RedirectMode = WorkflowRedirectMode.Last;
							workflow.Links.Add(newLink);
						}

						break;
					// Mirror of the success case, so here the if/else must have ElseLink set.
					case 2:
						if (this.SelectedLinkType == 1)
						{
							targetActivity = workflow.GetActivity(actionId);
							ifelseActivity = workflow.GetActivity(this.edgeId) as IfElseActivity;
							this.UpdateLinkDiagramElementReference(workflow, ifelseActivity.ElseLink.Link, newLink.Id);
							workflow.Links.Remove(ifelseActivity.ElseLink.Link);
							if (ifelseActivity.IfTrueLink != null && ifelseActivity.IfTrueLink.Link != null)
							{
								workflow.Links.Remove(ifelseActivity.IfTrueLink.Link);
							}

							newLink.TargetActivityId = actionId;
							newLink.SourceActivityId = this.edgeId;
							newLink.RedirectMode = WorkflowRedirectMode.Last;
							ifelseActivity.IfTrueLink = new LinkReference(newLink.Id);
							workflow.Links.Add(newLink);
						}

						if (this.SelectedLinkType == 3)
						{
							targetActivity = workflow.GetActivity(actionId);
							ifelseActivity = workflow.GetActivity(this.edgeId) as IfElseActivity;
							this.UpdateLinkDiagramElementReference(workflow, ifelseActivity.ElseLink.Link, newLink.Id);
							workflow.Links.Remove(ifelseActivity.ElseLink.Link);
							if (ifelseActivity.IfTrueLink != null && ifelseActivity.IfTrueLink.Link != null)
							{
								workflow.Links.Remove(ifelseActivity.IfTrueLink.Link);
							}

							newLink.RedirectMode = WorkflowRedirectMode.Last;
							newLink.TargetActivityId = actionId;
							newLink.SourceActivityId = this.edgeId;
							workflow.Links.Add(newLink);
						}

						break;
					// newNormalLink's id becomes NewLinkId at the end of this case whichever inner
					// branch runs.
					case 3:
						Link newNormalLink = new Link();
						if (this.SelectedLinkType == 1)
						{
							Activity tActivity = workflow.GetActivity(actionId);
							IfElseActivity swIfElseActivity = workflow.GetActivity(this.edgeId) as IfElseActivity;
							// The old normal link is the first link from the if/else to the
							// resolved target; if several match, only the first is replaced, and
							// GetActivity must find the target or tActivity.Id throws.
							link = workflow.Links
								.Where(l => l.SourceActivityId == swIfElseActivity.Id && l.TargetActivityId == tActivity.Id)
								.FirstOrDefault();
							this.UpdateLinkDiagramElementReference(workflow, link, newNormalLink.Id);
							workflow.Links.Remove(link);
							// Any previous true link is removed as well, so the if/else keeps a
							// single true branch after the change.
							if (swIfElseActivity.IfTrueLink != null && swIfElseActivity.IfTrueLink.Link != null)
							{
								workflow.Links.Remove(swIfElseActivity.IfTrueLink.Link);
							}

							newNormalLink.TargetActivityId = actionId;
							newNormalLink.SourceActivityId = this.edgeId;
							newNormalLink.RedirectMode = WorkflowRedirectMode.Last;
							swIfElseActivity.IfTrueLink = new LinkReference(newNormalLink.Id);
							workflow.Links.Add(newNormalLink);
						}

						if (this.SelectedLinkType == 2)
						{
							Activity tActivity = workflow.GetActivity(actionId);
							IfElseActivity swIfElseActivity = workflow.GetActivity(this.edgeId) as IfElseActivity;
							link = workflow.Links
								.Where(l => l.SourceActivityId == swIfElseActivity.Id && l.TargetActivityId == tActivity.Id)
								.FirstOrDefault();
							this.UpdateLinkDiagramElementReference(workflow, link, newNormalLink.Id);
							workflow.Links.Remove(link);
							if (swIfElseActivity.ElseLink != null && swIfElseActivity.ElseLink.Link != null)
							{
								workflow.Links.Remove(swIfElseActivity.ElseLink.Link);
							}

							newNormalLink.TargetActivityId = actionId;
							newNormalLink.SourceActivityId = this.edgeId;
							newNormalLink.RedirectMode = WorkflowRedirectMode.Last;
							swIfElseActivity.ElseLink = new LinkReference(newNormalLink.Id);
							workflow.Links.Add(newNormalLink);
						}

						this.NewLinkId = newNormalLink.Id.ToString();
						break;
				}

				context.SubmitChanges();
			}

			// Case 3 set NewLinkId inside the block; every other kind, including an unknown 0,
			// reports newLink's id here.
			if (this.linkType != 3)
			{
				this.NewLinkId = newLink.Id.ToString();
			}
		}

		/// <summary>
		/// Set by Save; the wizard joins it with NewLinkId as "id|kind".
		/// </summary>
		public int SelectedLinkType { get; set; }

		public string NewLinkId { get; set; }

		/// <summary>
		/// Requires the hosting page to be a WorkflowPage, otherwise the as-cast gives null and
		/// this getter throws NullReferenceException.
		/// </summary>
		private Workflow Workflow
		{
			get { return (this.Page as WorkflowPage).Workflow; }
		}

		/// <summary>
		/// Resolved from the runtime engine on every access, not cached.
		/// </summary>
		private IWorkflowDesignService DesignService
		{
			get { return WorkflowRuntime.Engine.GetService<IWorkflowDesignService>(); }
		}

		/// <summary>
		/// Determines whether the specified <see cref="WorkflowDiagramElement"/>
		/// is a <see cref="ContainerWorkflowDiagramElement">container</see> and
		/// returns the <see cref="Guid"/> Id of the start event activity in the
		/// container.
		/// </summary>
		/// <param name="targetContainerElement">
		/// The diagram element to determine whether its a container.
		/// </param>
		/// <param name="activityId">
		/// Output parameter containing the <see cref="Guid"/> Id of the
		/// start event activity if <paramref name="targetContainerElement"/> is a container
		/// for a diagram; otherwise, <see cref="Guid.Empty"/>.
		/// </param>
		private static bool TryGetTargetActivityIdIfContainer(WorkflowDiagramElement targetContainerElement, out Guid activityId)
		{
			bool isSet = false;
			activityId = Guid.Empty;
			if (targetContainerElement is ContainerWorkflowDiagramElement &&
				((ContainerWorkflowDiagramElement)targetContainerElement).DiagramRef != null &&
				((ContainerWorkflowDiagramElement)targetContainerElement).DiagramRef.Diagram != null)
			{
				// The cast throws InvalidCastException if the referenced diagram is not a
				// ContainerWorkflowDiagram.
				var target = (ContainerWorkflowDiagram)((ContainerWorkflowDiagramElement)targetContainerElement).DiagramRef.Diagram;
				if (target.StartEventActivity != null && target.StartEventActivity.Activity != null)
				{
					// The start event reference's ToId is returned; the Activity check only
					// confirms that the reference resolves.
					activityId = target.StartEventActivity.ToId;
					isSet = true;
				}
			}

			return isSet;
		}

		/// <summary>
		/// Returns <see cref="Guid"/> Id of the start event activity if
		/// <paramref name="targetContainerElement"/> is a <see cref="ContainerWorkflowDiagramElement">container</see>
		/// for a diagram.
		/// </summary>
		/// <param name="targetActivityId">
		/// Default value to return if <paramref name="targetContainerElement"/> is
		/// not a container for a diagram.
		/// </param>
		/// <param name="targetContainerElement">
		/// The diagram element to determine whether its a container.
		/// </param>
		private static Guid GetTargetActivityIdIfContainer(Guid targetActivityId, WorkflowDiagramElement targetContainerElement)
		{
			if (targetContainerElement is ContainerWorkflowDiagramElement &&
				((ContainerWorkflowDiagramElement)targetContainerElement).DiagramRef != null &&
				((ContainerWorkflowDiagramElement)targetContainerElement).DiagramRef.Diagram != null)
			{
				var target = (ContainerWorkflowDiagram)((ContainerWorkflowDiagramElement)targetContainerElement).DiagramRef.Diagram;
				if (target.StartEventActivity != null && target.StartEventActivity.Activity != null)
				{
					// A container whose diagram has no resolvable start event also returns the
					// default unchanged.
					targetActivityId = target.StartEventActivity.ToId;
				}
			}

			return targetActivityId;
		}

		/// <summary>
		/// When no diagram element is drawn for the link, nothing happens. The original element is
		/// left in place, and the copy is added to the same diagram.
		/// </summary>
		private void UpdateLinkDiagramElementReference(Workflow workflow, Link link, Guid id)
		{
			var linkDiagramElement = workflow.DiagramManager.LookupDiagramElementByLink(link);
			if (linkDiagramElement != null)
			{
				LinkWorkflowDiagramElement duplicate = new WorkflowElementDuplicator(linkDiagramElement)
					.Duplicate(string.Empty, false)
					as LinkWorkflowDiagramElement;

				// The as-cast gives null if Duplicate returns another element type, which would
				// throw here.
				duplicate.LinkRef.ToId = id;
				linkDiagramElement.Diagram.Elements.AddLinkDiagramElement(duplicate);
			}
		}
	}
}
