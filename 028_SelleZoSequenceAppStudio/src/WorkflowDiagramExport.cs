/*
 * Collects what is needed to copy or cut diagram elements from one workflow diagram into another.
 * WorkflowDiagramElementsSelection records the source workflow, the source diagram and the picked
 * element ids. WorkflowDiagramUpdateContext turns those ids into source activities, links and
 * diagram elements, caches the target workflow and keeps a single edit context on it. The
 * constructor loads the source workflow at once and fills the activity and link lists. Selected
 * diagram elements and links are built only on first access, and the processed-activities
 * dictionary starts empty for callers to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.AppStudio.Proxies;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.AppStudio
{
	/// <summary>
	/// Pairs one selection with one target workflow and diagram, caching each looked-up object so
	/// repeated property reads avoid further service calls.
	/// </summary>
	internal class WorkflowDiagramUpdateContext
	{
		// Input
		private Guid targetWorkflowId;
		private Guid targetDiagramId;
		private IServiceProviderEx serviceProvider;
		private WorkflowDiagramElementsSelection mergeInfo;

		// "Promised" output
		private IList<Activity> sourceActivities;
		private IList<Link> sourceLinks;

		private IEnumerable<WorkflowDiagramElement> selectedSourceDiagramElements;
		private IEnumerable<Link> selectedLinks;
		private Dictionary<Guid, Guid> processedSourceActivitiesDiagramElements;

		// Cached data
		private Workflow targetWorkflow;
		private Workflow sourceWorkflow;
		private WorkflowDiagram sourceDiagram;
		private WorkflowEditContext editContext;

		internal WorkflowDiagramUpdateContext(WorkflowDiagramElementsSelection mergeInfo, IServiceProviderEx serviceProvider, Guid targetWorkflowId, Guid targetDiagramId)
		{
			this.targetWorkflowId = targetWorkflowId;
			this.targetDiagramId = targetDiagramId;
			this.serviceProvider = serviceProvider;
			this.mergeInfo = mergeInfo;

			sourceWorkflow = serviceProvider.GetService<IWorkflowDesignService>().GetWorkflow(mergeInfo.WorkflowId);

			// Only selection entries that are not links and have type Activity count here; if the
			// source workflow cannot be found, both lists are empty rather than null.
			this.sourceActivities = sourceWorkflow == null ? new List<Activity>() : new List<Activity>(sourceWorkflow.Activities.Where(a => mergeInfo.Elements.Where(el => !el.IsLink && el.Type == WorkflowDiagramElementType.Activity).Select(el => el.Id).Contains(a.Id)));
			// mergeInfo.Links builds a new array on every read, so it is rebuilt once per source
			// link tested.
			this.sourceLinks = sourceWorkflow == null ? new List<Link>() : new List<Link>(sourceWorkflow.Links.Where(l => mergeInfo.Links.Contains(l.Id)));

			// Created empty and exposed through ProcessedSourceActivitiesDiagramElements; nothing
			// in this class adds to it.
			this.processedSourceActivitiesDiagramElements = new Dictionary<Guid, Guid>();
		}

		#region Output promises

		internal IList<Activity> SourceActivities
		{
			get
			{
				return sourceActivities;
			}
		}

		internal IList<Link> SourceLinks
		{
			get
			{
				return sourceLinks;
			}
		}

		internal IEnumerable<WorkflowDiagramElement> SelectedSourceDiagramElements
		{
			get
			{
				EnsureSelectedSourceDiagramElements();
				return selectedSourceDiagramElements;
			}
		}

		internal IEnumerable<Link> SelectedLinks
		{
			get
			{
				// Stored as a deferred query, so unlike the materialized SourceLinks list it is
				// re-run against sourceWorkflow.Links each time it is enumerated.
				if (selectedLinks == null)
				{
					selectedLinks = sourceWorkflow.Links.Where(l => mergeInfo.Links.Contains(l.Id));
				}

				return selectedLinks;
			}
		}

		internal Dictionary<Guid, Guid> ProcessedSourceActivitiesDiagramElements
		{
			get
			{
				return processedSourceActivitiesDiagramElements;
			}
		}

		#endregion

		#region Cached properties

		/// <summary>
		/// The target workflow that is retrived based on the target workflow ID
		/// </summary>
		public Workflow TargetWorkflow
		{
			get
			{
				// A null lookup result is not cached, so a later read tries the service again.
				if (targetWorkflow == null)
				{
					// NOTE: do not use RequestEditContext() since the edit context may not be approved.
					targetWorkflow = serviceProvider.GetService<IWorkflowDesignService>().GetWorkflow(targetWorkflowId);
				}

				return targetWorkflow;
			}
		}

		/// <summary>
		/// Resolves the source workflow based on the workflow ID passed in the copy collection
		/// </summary>
		internal Workflow SourceWorkflow
		{
			get
			{
				// The constructor has already set this field, so this lookup only runs if that
				// first lookup returned null.
				if (sourceWorkflow == null)
				{
					sourceWorkflow = serviceProvider.GetService<IWorkflowDesignService>().GetWorkflow(mergeInfo.WorkflowId);
				}

				return sourceWorkflow;
			}
		}

		/// <summary>
		/// Returns the workflow diagram recognizing the diagram id based on the collection specified
		/// </summary>
		internal WorkflowDiagram SourceDiagram
		{
			get
			{
				// Stays null while the source workflow cannot be resolved.
				if (sourceDiagram == null && SourceWorkflow != null)
				{
					sourceDiagram = SourceWorkflow.GetChildDiagram(mergeInfo.DiagramId);
				}

				return sourceDiagram;
			}
		}

		/// <summary>
		/// Returns the target diagram ID
		/// </summary>
		internal Guid TargetDiagramId
		{
			get
			{
				return targetDiagramId;
			}
		}

		#endregion

		#region Lazy init

		private void EnsureSelectedSourceDiagramElements()
		{
			if (selectedSourceDiagramElements == null)
			{
				selectedSourceDiagramElements = GetSelectedWorkflowDiagramElements();
			}
		}

		internal Workflow EditedWorkflow
		{
			get
			{
				// Returns null until RequestEditContext has run on this instance.
				if (editContext != null)
				{
					return (Workflow)editContext.RootWorkflowElement;
				}

				return null;
			}
		}

		internal WorkflowEditContext RequestEditContext()
		{
			// One edit context per instance: later calls reuse it without asking the service
			// again.
			if (editContext != null)
			{
				return editContext;
			}

			editContext = serviceProvider.GetService<IWorkflowDesignService>().RequestEditContext(TargetWorkflow);
			return editContext;
		}

		/// <summary>
		/// Returns selected diagram elements from diagram specified in the source collection
		/// </summary>
		private IEnumerable<WorkflowDiagramElement> GetSelectedWorkflowDiagramElements()
		{
			// Non-activity entries are matched directly against the diagram's own elements, while
			// activities are found through their activity ids, because their diagram elements are
			// looked up by activity.
			IEnumerable<System.Guid> diagramElementIds = mergeInfo.Elements.Where(el => !el.IsLink && el.Type != WorkflowDiagramElementType.Activity).Select(el => el.Id);
			IEnumerable<System.Guid> activityIds = mergeInfo.Elements.Where(el => !el.IsLink && el.Type == WorkflowDiagramElementType.Activity).Select(el => el.Id);
			List<WorkflowDiagramElement> result = new List<WorkflowDiagramElement>(SourceDiagram.Elements.Where(el => diagramElementIds.Contains(el.Id)));
			// The result holds the non-activity elements first, then the activity elements in the
			// order of the source workflow's activities.
			foreach (var sourceActivity in sourceWorkflow.Activities.Where(a => activityIds.Contains(a.Id)))
			{
				result.Add(SourceDiagram.GetActivityDiagramElement(sourceActivity.Id));
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	/// A serializable snapshot of a copy or cut selection; every array property below is recomputed
	/// from Elements on each read.
	/// </summary>
	[Serializable]
	internal sealed class WorkflowDiagramElementsSelection
	{
		public WorkflowDiagramElementsSelection(Guid workflowId, Guid diagramId, SelectedWorkflowDiagramElementProxy[] diagramElements, bool shouldAskCopyForm, bool isCut)
		{
			this.WorkflowId = workflowId;
			this.Elements = diagramElements;
			this.DiagramId = diagramId;
			this.ShouldAskCopyForm = shouldAskCopyForm;
			this.IsCut = isCut;
		}

		public bool ShouldAskCopyForm { get; private set; }

		public bool IsCut { get; private set; }

		public Guid WorkflowId { get; private set; }

		public Guid DiagramId { get; private set; }

		public SelectedWorkflowDiagramElementProxy[] Elements { get; private set; }

		/// <summary>
		/// Link entries are excluded here, whereas the container, label, comment and swimlane
		/// arrays filter only on type.
		/// </summary>
		public Guid[] Activities => Elements.Where(el => el.Type == WorkflowDiagramElementType.Activity && !el.IsLink).Select(el => el.Id).ToArray();

		public Guid[] Links => Elements.Where(el => el.IsLink).Select(el => el.Id).ToArray();

		public Guid[] Containers => Elements.Where(el => el.Type == WorkflowDiagramElementType.Container).Select(el => el.Id).ToArray();

		public Guid[] Labels => Elements.Where(el => el.Type == WorkflowDiagramElementType.Label).Select(el => el.Id).ToArray();

		public Guid[] Comments => Elements.Where(el => el.Type == WorkflowDiagramElementType.Comment).Select(el => el.Id).ToArray();

		public Guid[] Swimlanes => Elements.Where(el => el.Type == WorkflowDiagramElementType.Swimlane).Select(el => el.Id).ToArray();
	}
}
