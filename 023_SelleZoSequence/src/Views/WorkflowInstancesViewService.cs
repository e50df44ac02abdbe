using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The current user's workflow instances (the portal's "my processes"), read through the
	/// execution service. The view type picks the instances the user created (Creator), owns
	/// (Owner and Current: the owner is the one working on it), both created and owns (Both), or
	/// created or owns (All); the state keeps the running ones (Open, Active: not completed,
	/// aborted or deleted), the closed ones (Close: completed or aborted) or all. Each row holds
	/// WorkflowInstanceId, WorkflowId, WorkflowSpaceId, WorkflowName, Status, Stage, DisplayField,
	/// CreatedAt, CreatedById, CreatedBy, OwnedById, OwnedBy and CompletedAt (the users by display
	/// name), and the values of the propagation fields under their names. The search string keeps
	/// the rows whose name or display field contains it, the filter fields the rows holding their
	/// values, the filter expression (<see cref="ViewRows.MatchesFilter"/>) the rows it holds for;
	/// newest first unless the settings say otherwise. A host lists it under
	/// sequence.engine/services.
	/// </summary>
	public class WorkflowInstancesViewService : WorkflowEngineService, IWorkflowInstancesViewService, IWorkflowInstancesColumnValuesViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new WorkflowInstancesViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			return ViewRows.Page(SelectRows(settings), settings, "WorkflowInstanceId", ListSortDirection.Descending);
		}

		public List<object> GetColumnValues(string columnName, ViewSettings settings)
		{
			return SelectRows(settings).Select(r => { object v; return r.TryGetValue(columnName, out v) ? v : null; })
				.Distinct().ToList();
		}

		private List<Dictionary<string, object>> SelectRows(ViewSettings settings)
		{
			var instances = settings as WorkflowInstancesViewSettings ?? new WorkflowInstancesViewSettings();
			int userId = Engine.GetCurrentUserWithCheck().UserId;
			var execution = Engine.GetServiceWithCheck<IWorkflowExecutionService>();

			var rows = new List<Dictionary<string, object>>();
			foreach (WorkflowInstance instance in execution.SelectWorkflowInstance(new WorkflowInstanceSelectArguments()))
			{
				if (!IsOfView(instance, instances.ViewType, userId) || !IsInState(instance.Status, instances.WorkflowInstanceState))
					continue;

				Workflow workflow = instance.Workflow;
				WorkflowSpace space = workflow.Space;
				if (instances.WorkflowSpaceId != Guid.Empty && (space == null || space.Id != instances.WorkflowSpaceId))
					continue;

				string name = space != null ? space.Name : workflow.Name;
				if (!ViewRows.Contains(name, instances.SearchString) && !ViewRows.Contains(instance.DisplayField, instances.SearchString))
					continue;

				var row = new Dictionary<string, object>
				{
					{ "WorkflowInstanceId", instance.Id },
					{ "WorkflowId", instance.WorkflowId },
					{ "WorkflowSpaceId", space != null ? space.Id : Guid.Empty },
					{ "WorkflowName", name },
					{ "Status", instance.Status },
					{ "Stage", instance.Stage },
					{ "DisplayField", instance.DisplayField },
					{ "CreatedAt", instance.CreatedAt },
					{ "CreatedById", instance.CreatedById },
					{ "CreatedBy", instance.CreatedBy != null ? instance.CreatedBy.DisplayName : null },
					{ "OwnedById", instance.OwnedById },
					{ "OwnedBy", instance.OwnedBy != null ? instance.OwnedBy.DisplayName : null },
					{ "CompletedAt", instance.CompletedAt }
				};

				if (instances.PropagationFields != null)
				{
					foreach (WorkflowVariable variable in instances.PropagationFields)
					{
						object value;
						row[variable.Name] = instance.Variables.TryGetValue(variable.Name, out value) ? value : null;
					}
				}

				if (ViewRows.MatchesFilterFields(row, instances.FilterFields) && ViewRows.MatchesFilter(row, instances.FilterExpression))
					rows.Add(row);
			}
			return rows;
		}

		private static bool IsOfView(WorkflowInstance instance, WorkflowInstancesViewType viewType, int userId)
		{
			bool created = instance.CreatedById == userId;
			bool owns = instance.OwnedById == userId;
			switch (viewType)
			{
				case WorkflowInstancesViewType.Creator:
					return created;
				case WorkflowInstancesViewType.Owner:
				case WorkflowInstancesViewType.Current:
					return owns;
				case WorkflowInstancesViewType.Both:
					return created && owns;
				default:
					return created || owns;
			}
		}

		private static bool IsInState(WorkflowInstanceStatus status, WorkflowInstanceViewStatus state)
		{
			bool closed = status == WorkflowInstanceStatus.Completed || status == WorkflowInstanceStatus.Aborted;
			bool gone = status == WorkflowInstanceStatus.Deleting || status == WorkflowInstanceStatus.Deleted || status == WorkflowInstanceStatus.Aborting;
			switch (state)
			{
				case WorkflowInstanceViewStatus.Open:
				case WorkflowInstanceViewStatus.Active:
					return !closed && !gone;
				case WorkflowInstanceViewStatus.Close:
					return closed;
				default:
					return true;
			}
		}
	}
}
