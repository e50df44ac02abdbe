using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The processes the current user may start (the portal's process list): the active workflow
	/// of each workflow space of the definition service that the user may start, as the start of
	/// an instance checks it. Each row holds WorkflowId, WorkflowSpaceId, WorkflowName (the space's
	/// name), WorkflowAlias and CategoryId. The definitions hold no category: a list asked for a
	/// category holds the workflow spaces that the categories view service (the administration
	/// service's category tree) puts in it, with that CategoryId; without one, CategoryId is
	/// empty. SearchWorkflowName keeps the names that contain it; the list is ordered by name
	/// unless the settings say otherwise. A host lists it under sequence.engine/services.
	/// </summary>
	public class WorkflowTemplatesViewService : WorkflowEngineService, IWorkflowTemplatesViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new WorkflowTemplatesViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			var templates = settings as WorkflowTemplatesViewSettings ?? new WorkflowTemplatesViewSettings();
			int userId = Engine.GetCurrentUserWithCheck().UserId;
			var definitions = Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
			ICollection<Guid> inCategory = templates.CategoryId != Guid.Empty
				? Engine.GetServiceWithCheck<IWorkflowCategoriesViewService>().GetWorkflowSpaceIds(templates.CategoryId) : null;

			var rows = new List<Dictionary<string, object>>();
			foreach (WorkflowSpace space in definitions.WorkflowSpaces)
			{
				Workflow workflow = space.ActiveWorkflow;
				if (workflow == null || (inCategory != null && !inCategory.Contains(space.Id)) || !ViewRows.Contains(space.Name, templates.SearchWorkflowName))
					continue;

				if (!WorkflowAuthorizationContext.CanStart(Engine, workflow, userId))
					continue;

				rows.Add(new Dictionary<string, object>
				{
					{ "WorkflowId", workflow.Id },
					{ "WorkflowSpaceId", space.Id },
					{ "WorkflowName", space.Name },
					{ "WorkflowAlias", space.Alias },
					{ "CategoryId", templates.CategoryId }
				});
			}

			return ViewRows.Page(rows, settings, "WorkflowName", ListSortDirection.Ascending);
		}
	}
}
