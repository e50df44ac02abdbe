namespace SelleZo.Sequence.Diagnostics.Views
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using SelleZo.Sequence.Activities;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Views;

	/// <summary>
	/// The stuck workflow instances (the studio's error handling page), read through the execution
	/// service: the running instances (not completed, aborted or deleted) that the view type picks.
	/// Failed keeps those with a faulted activity instance, CompensatedProcess those where a faulted
	/// activity instance's compensating activity ran, UnassignedTasks those with a pending task step
	/// that holds no message to a user, and AbandonedProcess all of them (the page bounds their last
	/// update). An instance id other than 0 keeps that instance only; otherwise the workflow space and
	/// the created and updated date ranges filter the rows. Each row holds fldId, fldName (the
	/// workflow space's name), fldCreationDate, fldLastUpdated (the creation date if never updated)
	/// and fldPending (the name of the step the instance is stuck on: the last faulted, compensated
	/// or unassigned one, else the last one run); field names are matched in any case, as the page
	/// sorts by "fldid". Newest first unless the settings say otherwise. A host lists it under
	/// sequence.engine/services.
	/// </summary>
	public class StuckWorkflowInstancesViewService : WorkflowEngineService, IStuckWorkflowInstancesViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new StuckWorkflowInstancesViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			var stuck = settings as StuckWorkflowInstancesViewSettings ?? new StuckWorkflowInstancesViewSettings();
			var execution = Engine.GetServiceWithCheck<IWorkflowExecutionService>();

			var rows = new List<Dictionary<string, object>>();
			foreach (WorkflowInstance instance in execution.SelectWorkflowInstance(new WorkflowInstanceSelectArguments()))
			{
				if (!IsRunning(instance.Status))
					continue;

				DateTime updated = instance.UpdatedAt ?? instance.CreatedAt;
				if (stuck.WorkflowInstanceId != 0)
				{
					if (instance.Id != stuck.WorkflowInstanceId)
						continue;
				}
				else if (!InRange(instance.CreatedAt, stuck.CreatedFrom, stuck.CreatedTo) || !InRange(updated, stuck.UpdatedFrom, stuck.UpdatedTo))
				{
					continue;
				}

				ActivityInstance pending = StuckOn(instance, stuck.StuckWorkflowInstanceViewType);
				if (pending == null)
					continue;

				Workflow workflow = instance.Workflow;
				WorkflowSpace space = workflow.Space;
				if (stuck.WorkflowInstanceId == 0 && stuck.WorkflowSpaceId != Guid.Empty && (space == null || space.Id != stuck.WorkflowSpaceId))
					continue;

				rows.Add(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
				{
					{ "fldId", instance.Id },
					{ "fldName", space != null ? space.Name : workflow.Name },
					{ "fldCreationDate", instance.CreatedAt },
					{ "fldLastUpdated", updated },
					{ "fldPending", pending.Activity != null ? pending.Activity.Name : string.Empty }
				});
			}

			return ViewRows.Page(rows, settings, "fldId", ListSortDirection.Descending);
		}

		/// <summary>
		/// The step the instance is stuck on for the view type; null when the view doesn't list it.
		/// </summary>
		private static ActivityInstance StuckOn(WorkflowInstance instance, StuckWorkflowInstanceViewType viewType)
		{
			List<ActivityInstance> steps = instance.ActivityInstances.ToList();
			switch (viewType)
			{
				case StuckWorkflowInstanceViewType.Failed:
					return steps.LastOrDefault(a => a.Result == ActivityInstanceResult.Faulted);
				case StuckWorkflowInstanceViewType.CompensatedProcess:
					return steps.LastOrDefault(a => a.Result == ActivityInstanceResult.Compensated
						|| (a.SourceActivityInstanceId.HasValue && steps.Any(s => s.Id == a.SourceActivityInstanceId.Value && s.Result == ActivityInstanceResult.Faulted)));
				case StuckWorkflowInstanceViewType.UnassignedTasks:
					return steps.LastOrDefault(a => a.Status == ActivityInstanceStatus.Pending && a.Activity is IMessageActivity
						&& !a.MessagesInstances.Any(m => m.ToId != 0));
				case StuckWorkflowInstanceViewType.AbandonedProcess:
					return steps.LastOrDefault();
				default:
					return null;
			}
		}

		private static bool IsRunning(WorkflowInstanceStatus status)
		{
			return status == WorkflowInstanceStatus.Created || status == WorkflowInstanceStatus.Executing || status == WorkflowInstanceStatus.Idle;
		}

		private static bool InRange(DateTime value, DateTime? from, DateTime? to)
		{
			return (!from.HasValue || value >= from.Value) && (!to.HasValue || value <= to.Value);
		}
	}
}
