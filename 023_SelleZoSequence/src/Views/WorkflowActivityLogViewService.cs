using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Views.WorkflowActivityLog.Formatting;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The activity log of a workflow instance (the portal's log control, the explorer's process
	/// wall): the actions logged for the instance the settings name, read back through the
	/// execution data provider of the engine's persistence section, in the order they were logged.
	/// Each record holds SubflowId (the sub-workflow instance the logged step started, -1 if none),
	/// ActionKey (the resource key of the action's text), ActionName (the logged step's name, else
	/// the workflow's), ActionDate, Arguments, Formatter (<see cref="WorkflowLogFormatter"/> where
	/// an argument names a step or a user, else null), ActionExecutorId and
	/// ActionOriginalExecutorId. A host lists it under sequence.engine/services.
	/// </summary>
	public class WorkflowActivityLogViewService : WorkflowEngineService, IWorkflowActivityLogViewService
	{
		public WorkflowActivityLogViewSettings CreateViewSettings()
		{
			return new WorkflowActivityLogViewSettings();
		}

		public ObjectDataReader GetView(WorkflowActivityLogViewSettings settings)
		{
			Guard.ArgumentNotNull("settings", settings);

			List<WorkflowInstanceLogEntry> entries = Engine.GetDataProviderWithCheck<IWorkflowExecutionDataProvider>()
				.GetWorkflowInstanceLog(settings.WorkflowInstanceId).ToList();
			WorkflowInstance instance = entries.Count > 0
				? Engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(settings.WorkflowInstanceId)
				: null;

			var records = new List<ObjectDataRecord>();
			foreach (WorkflowInstanceLogEntry entry in entries)
			{
				object[] arguments = entry.Arguments ?? new object[0];
				records.Add(new ObjectDataRecord(new Dictionary<string, object>
				{
					{ "SubflowId", entry.SubflowId ?? -1 },
					{ "ActionKey", entry.ActionKey },
					{ "ActionName", ActionName(instance, entry.ActivityInstanceId) },
					{ "ActionDate", entry.Date },
					{ "Arguments", arguments },
					{ "Formatter", WorkflowLogFormatter.IsNeededFor(arguments) ? WorkflowLogFormatter.Default : null },
					{ "ActionExecutorId", entry.PerformedById },
					{ "ActionOriginalExecutorId", entry.PerformedByOriginalId }
				}));
			}
			return new ObjectDataReader(records);
		}

		static string ActionName(WorkflowInstance instance, long? activityInstanceId)
		{
			if (instance == null)
				return null;

			ActivityInstance activityInstance = activityInstanceId.HasValue
				? instance.ActivityInstances.FirstOrDefault(a => a.Id == activityInstanceId.Value)
				: null;
			return activityInstance != null && activityInstance.Activity != null ? activityInstance.Activity.Name : instance.Workflow.Name;
		}
	}
}
