using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its view of the sub-workflow activities left behind, for the background runtime
	/// service's stuck sub-workflow activity executor (084), over the engine's execution store (read through its
	/// contract): the activity instances, of the service's share (id modulo the number of services) and at most a page
	/// of them, that started a sub-workflow instance which has completed while they are still open (neither completed,
	/// deleted nor rolled back) in a workflow instance that is not closed. It holds no rows of its own.
	/// </summary>
	public sealed class MemoryStuckSubWorkflowActivityExecutorDataProvider : IStuckSubWorkflowActivityExecutorDataProvider
	{
		static readonly WorkflowInstanceStatus[] Closed = { WorkflowInstanceStatus.Completed, WorkflowInstanceStatus.Deleting, WorkflowInstanceStatus.Deleted, WorkflowInstanceStatus.Aborting, WorkflowInstanceStatus.Aborted };
		static readonly ActivityInstanceStatus[] Ended = { ActivityInstanceStatus.Completed, ActivityInstanceStatus.Deleted, ActivityInstanceStatus.RolledBack };

		public void Initialize(NameValueCollection config)
		{
		}

		public IEnumerable<long> GetActivityInstanceIds(int numOfServices, int modValue, int pageSize)
		{
			var execution = WorkflowRuntime.Engine.GetDataProviderWithCheck<IWorkflowExecutionDataProvider>();
			var stuck = new List<long>();
			foreach (WorkflowInstanceMetadata subWorkflow in execution.QueryWorkflowInstances(new WorkflowInstanceSelectArguments(), 0)
				.Where(w => w.Status == WorkflowInstanceStatus.Completed && w.SourceActivityInstanceId.HasValue && w.SourceActivityInstanceId.Value % numOfServices == modValue)
				.OrderBy(w => w.SourceActivityInstanceId.Value))
			{
				ActivityInstanceMetadata activityInstance;
				WorkflowInstanceMetadata workflowInstance;
				execution.GetActivityInstance(subWorkflow.SourceActivityInstanceId.Value, out activityInstance, out workflowInstance);
				if (activityInstance != null && workflowInstance != null && !Ended.Contains(activityInstance.Status) && !Closed.Contains(workflowInstance.Status)
					&& !stuck.Contains(activityInstance.Id) && (pageSize <= 0 || stuck.Count < pageSize))
				{
					stuck.Add(activityInstance.Id);
				}
			}
			return stuck;
		}
	}
}
