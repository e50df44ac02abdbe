using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of running workflow instances and their activity instances, kept in
	/// memory for the life of the process. It gives new instances their ids, keeps a copy of each
	/// activity instance as written, and records every write (<see cref="Writes"/>) so a test can
	/// see what the engine handed it. Each engine start (Initialize) starts from an empty store.
	/// </summary>
	public sealed class MemoryExecutionDataProvider : IWorkflowExecutionDataProvider
	{
		static readonly object SyncRoot = new object();
		static readonly Dictionary<long, WorkflowInstanceMetadata> workflowInstances = new Dictionary<long, WorkflowInstanceMetadata>();
		static readonly Dictionary<long, ActivityInstanceMetadata> activityInstances = new Dictionary<long, ActivityInstanceMetadata>();
		static readonly List<string> writes = new List<string>();
		static readonly List<Tuple<long, WorkflowInstanceLogEntry>> log = new List<Tuple<long, WorkflowInstanceLogEntry>>();
		static long lastWorkflowInstanceId;
		static long lastActivityInstanceId;

		/// <summary>
		/// Each write as "operation id status".
		/// </summary>
		public static IList<string> Writes
		{
			get { lock (SyncRoot) return writes.ToList(); }
		}

		/// <summary>
		/// The stored status of the workflow instance, or null.
		/// </summary>
		public static WorkflowInstanceStatus? StoredStatus(long workflowInstanceId)
		{
			lock (SyncRoot)
			{
				WorkflowInstanceMetadata metadata;
				return workflowInstances.TryGetValue(workflowInstanceId, out metadata) ? metadata.Status : (WorkflowInstanceStatus?)null;
			}
		}

		/// <summary>
		/// The stored activity instances of the workflow instance, in creation order, as activity
		/// id and status.
		/// </summary>
		public static IList<KeyValuePair<Guid, ActivityInstanceStatus>> StoredActivityInstances(long workflowInstanceId)
		{
			lock (SyncRoot)
			{
				return activityInstances.Values.Where(a => a.WorkflowInstanceId == workflowInstanceId).OrderBy(a => a.Id)
					.Select(a => new KeyValuePair<Guid, ActivityInstanceStatus>(a.ActivityId, a.Status)).ToList();
			}
		}

		public void Initialize(NameValueCollection config)
		{
			lock (SyncRoot)
			{
				workflowInstances.Clear();
				activityInstances.Clear();
				writes.Clear();
				log.Clear();
				lastWorkflowInstanceId = 0;
				lastActivityInstanceId = 0;
			}
		}

		static void Write(string operation, long id, object status)
		{
			writes.Add(operation + " " + id + " " + status);
		}

		public IRetryErrorDetectionPolicy ErrorDetection
		{
			get { return NoTransientErrors.Instance; }
		}

		public TimeSpan CommandTimeout
		{
			get { return TimeSpan.FromSeconds(30); }
		}

		public bool SupportsTransactions
		{
			get { return false; }
		}

		WorkflowInstanceMetadata IWorkflowExecutionDataProvider.GetWorkflowInstance(long workflowInstanceId)
		{
			lock (SyncRoot)
			{
				WorkflowInstanceMetadata metadata;
				workflowInstances.TryGetValue(workflowInstanceId, out metadata);
				return metadata;
			}
		}

		void IWorkflowExecutionDataProvider.GetActivityInstance(long activityInstanceId, out ActivityInstanceMetadata activityInstance, out WorkflowInstanceMetadata workflowInstance)
		{
			lock (SyncRoot)
			{
				workflowInstance = null;
				if (activityInstances.TryGetValue(activityInstanceId, out activityInstance))
				{
					activityInstance = (ActivityInstanceMetadata)activityInstance.Clone();
					workflowInstances.TryGetValue(activityInstance.WorkflowInstanceId, out workflowInstance);
				}
			}
		}

		IEnumerable<WorkflowInstanceMetadata> IWorkflowExecutionDataProvider.QueryWorkflowInstances(WorkflowInstanceSelectArguments selectArguments, int usreId)
		{
			lock (SyncRoot)
			{
				return workflowInstances.Values
					.Where(w => selectArguments.WorkflowId == Guid.Empty || w.WorkflowId == selectArguments.WorkflowId)
					.Where(w => selectArguments.StatusFilter.Count == 0 || selectArguments.StatusFilter.Contains(w.Status))
					.OrderBy(w => w.Id).ToList();
			}
		}

		void IWorkflowExecutionDataProvider.QueryActivityInstances(ActivityInstanceSelectArguments selectArguments, out IEnumerable<ActivityInstanceMetadata> activitieInstances, out IEnumerable<WorkflowInstanceMetadata> workflowInstances)
		{
			lock (SyncRoot)
			{
				var found = activityInstances.Values
					.Where(a => selectArguments.ActivityId == Guid.Empty || a.ActivityId == selectArguments.ActivityId)
					.OrderBy(a => a.Id).Select(a => (ActivityInstanceMetadata)a.Clone()).ToList();
				activitieInstances = found;
				workflowInstances = found.Select(a => a.WorkflowInstanceId).Distinct().Select(id => MemoryExecutionDataProvider.workflowInstances[id]).ToList();
			}
		}

		void IWorkflowExecutionDataProvider.AddWorkflowInstance(WorkflowInstanceMetadata workflowInstance)
		{
			lock (SyncRoot)
			{
				workflowInstance.Id = ++lastWorkflowInstanceId;
				workflowInstances[workflowInstance.Id] = workflowInstance;
				Write("AddWorkflowInstance", workflowInstance.Id, workflowInstance.Status);
			}
		}

		void IWorkflowExecutionDataProvider.UpdateWorkflowInstance(WorkflowInstanceMetadata activityInstance)
		{
			lock (SyncRoot)
			{
				workflowInstances[activityInstance.Id] = activityInstance;
				Write("UpdateWorkflowInstance", activityInstance.Id, activityInstance.Status);
			}
		}

		public void DeleteWorkflowInstance(long workflowInstanceId)
		{
			lock (SyncRoot)
			{
				workflowInstances.Remove(workflowInstanceId);
				foreach (long id in activityInstances.Values.Where(a => a.WorkflowInstanceId == workflowInstanceId).Select(a => a.Id).ToList())
				{
					activityInstances.Remove(id);
				}
				Write("DeleteWorkflowInstance", workflowInstanceId, null);
			}
		}

		void IWorkflowExecutionDataProvider.AbortWorkflowInstance(WorkflowInstanceMetadata workflowInstance)
		{
			lock (SyncRoot)
			{
				workflowInstances[workflowInstance.Id] = workflowInstance;
				Write("AbortWorkflowInstance", workflowInstance.Id, workflowInstance.Status);
			}
		}

		/// <summary>
		/// This only records the call in Writes. The stored workflow instance and its activity
		/// instances keep their state, and the user id and time are not used.
		/// </summary>
		public void RollbackWorkflowInstance(long workflowInstanceId, int userId, DateTime time)
		{
			lock (SyncRoot)
			{
				Write("RollbackWorkflowInstance", workflowInstanceId, null);
			}
		}

		void IWorkflowExecutionDataProvider.AddActivityInstance(ActivityInstanceMetadata activityInstance)
		{
			lock (SyncRoot)
			{
				activityInstance.Id = ++lastActivityInstanceId;
				activityInstances[activityInstance.Id] = (ActivityInstanceMetadata)activityInstance.Clone();
				Write("AddActivityInstance", activityInstance.Id, activityInstance.Status);
			}
		}

		void Store(string operation, ActivityInstanceMetadata activityInstance)
		{
			lock (SyncRoot)
			{
				activityInstances[activityInstance.Id] = (ActivityInstanceMetadata)activityInstance.Clone();
				Write(operation, activityInstance.Id, activityInstance.Status);
			}
		}

		void IWorkflowExecutionDataProvider.CloseActivityInstance(IEnumerable<ActivityInstanceMetadata> instances)
		{
			foreach (ActivityInstanceMetadata instance in instances)
			{
				Store("CloseActivityInstance", instance);
			}
		}

		void IWorkflowExecutionDataProvider.UpdateActivityInstance(ActivityInstanceMetadata activityInstance)
		{
			Store("UpdateActivityInstance", activityInstance);
		}

		void IWorkflowExecutionDataProvider.UpdateActivityInstance(IEnumerable<ActivityInstanceMetadata> activityInstances)
		{
			foreach (ActivityInstanceMetadata instance in activityInstances)
			{
				Store("UpdateActivityInstance", instance);
			}
		}

		void IWorkflowExecutionDataProvider.UpdateActivityInstanceState(IEnumerable<ActivityInstanceMetadata> activityInstances)
		{
			foreach (ActivityInstanceMetadata instance in activityInstances)
			{
				Store("UpdateActivityInstanceState", instance);
			}
		}

		void IWorkflowExecutionDataProvider.UpdateActivityInstanceState(ActivityInstanceMetadata activityInstance)
		{
			Store("UpdateActivityInstanceState", activityInstance);
		}

		public void DeleteActivityInstance(long activityInstanceId)
		{
			lock (SyncRoot)
			{
				activityInstances.Remove(activityInstanceId);
				Write("DeleteActivityInstance", activityInstanceId, null);
			}
		}

		IEnumerable<ActivityInstanceMetadata> IWorkflowExecutionDataProvider.GetActivityInstances(long workflowInstanceId)
		{
			lock (SyncRoot)
			{
				return activityInstances.Values.Where(a => a.WorkflowInstanceId == workflowInstanceId).OrderBy(a => a.Id)
					.Select(a => (ActivityInstanceMetadata)a.Clone()).ToList();
			}
		}

		void IWorkflowExecutionDataProvider.RollbackActivityInstance(ActivityInstanceMetadata activityInstance, int userId, DateTime time)
		{
			Store("RollbackActivityInstance", activityInstance);
		}

		public void LogWorkflowInstanceAction(long workflowInstanceId, long? activityInstanceId, string actionKey, int performedById, int performedByOriginalId, DateTime date, params object[] args)
		{
			lock (SyncRoot)
			{
				Write("LogWorkflowInstanceAction", workflowInstanceId, actionKey);
				log.Add(Tuple.Create(workflowInstanceId, new WorkflowInstanceLogEntry
				{
					ActivityInstanceId = activityInstanceId,
					ActionKey = actionKey,
					Arguments = (object[])(args ?? new object[0]).Clone(),
					PerformedById = performedById,
					PerformedByOriginalId = performedByOriginalId,
					Date = date
				}));
			}
		}

		/// <summary>
		/// The instance's logged actions in the order logged, each with the workflow instance that
		/// its activity instance started, as the database joins them.
		/// </summary>
		IEnumerable<WorkflowInstanceLogEntry> IWorkflowExecutionDataProvider.GetWorkflowInstanceLog(long workflowInstanceId)
		{
			lock (SyncRoot)
			{
				return log.Where(l => l.Item1 == workflowInstanceId).Select(l => new WorkflowInstanceLogEntry
				{
					ActivityInstanceId = l.Item2.ActivityInstanceId,
					SubflowId = workflowInstances.Values.Where(w => l.Item2.ActivityInstanceId.HasValue && w.SourceActivityInstanceId == l.Item2.ActivityInstanceId)
						.Select(w => (long?)w.Id).FirstOrDefault(),
					ActionKey = l.Item2.ActionKey,
					Arguments = l.Item2.Arguments,
					PerformedById = l.Item2.PerformedById,
					PerformedByOriginalId = l.Item2.PerformedByOriginalId,
					Date = l.Item2.Date
				}).ToList();
			}
		}

		/// <summary>
		/// This returns true for any stored instance and sets LockedUntil on the stored object
		/// itself. It never reads now or a lock the instance already holds, so a second caller is
		/// granted the lock as well; it returns false only when the id is not stored.
		/// </summary>
		public bool LockWorkflowInstance(long workflowInstanceId, DateTime lockedUntil, DateTime now)
		{
			lock (SyncRoot)
			{
				WorkflowInstanceMetadata metadata;
				if (!workflowInstances.TryGetValue(workflowInstanceId, out metadata))
				{
					return false;
				}
				metadata.LockedUntil = lockedUntil;
				return true;
			}
		}
	}
}
