using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.HotOperations.Views.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its hot operations store, kept in memory for the life of the process: the
	/// dynamic tasks the hot operations runtime adds to a solution, and the user each fetched task is allocated to. A
	/// user's return frees the task the user holds, a team leader's return frees it from whoever holds it. A resource
	/// group's metadata counts the solution's cases that have tasks and sums their tasks' effort. The dynamic tasks view
	/// reads a solution's tasks back a page at a time, with the count of all of them in a TotalRows column, as the view's
	/// procedure does. No error is transient. Listed by name (the class is internal, as the store contracts are):
	/// "SystemDatabase.MemoryHotOperationDataProvider, SystemDatabase". Each engine start (Initialize) starts from an
	/// empty store. Members no job reaches are not served.
	/// </summary>
	internal sealed class MemoryHotOperationDataProvider : IHotOperationDataProvider, IDynamicTasksViewDataProvider, IRetryErrorDetectionPolicy
	{
		static readonly object SyncRoot = new object();
		static readonly List<Tuple<Guid, IDynamicTaskActivityExecutionResult>> tasks = new List<Tuple<Guid, IDynamicTaskActivityExecutionResult>>();
		static readonly Dictionary<Tuple<Guid, long>, int> allocations = new Dictionary<Tuple<Guid, long>, int>();

		static Exception NotServed() { return new NotSupportedException("The system database's stand-in: its hot operations store does not serve this."); }

		/// <summary>The user the solution's task (by activity instance) is allocated to, or null.</summary>
		public static int? AllocatedTo(Guid solutionId, long activityInstanceId)
		{
			lock (SyncRoot)
			{
				int userId;
				return allocations.TryGetValue(Tuple.Create(solutionId, activityInstanceId), out userId) ? userId : (int?)null;
			}
		}

		public void Initialize(NameValueCollection config)
		{
			lock (SyncRoot)
			{
				tasks.Clear();
				allocations.Clear();
			}
		}

		public IRetryErrorDetectionPolicy ErrorDetection { get { return this; } }

		public bool IsTransient(Exception ex) { return false; }

		public void AddDynamicTask(Guid solutionId, IDynamicTaskActivityExecutionResult executionResult)
		{
			lock (SyncRoot) tasks.Add(Tuple.Create(solutionId, executionResult));
		}

		/// <summary>The dynamic tasks held for the solution, in the order added.</summary>
		public static IList<IDynamicTaskActivityExecutionResult> TasksOf(Guid solutionId)
		{
			lock (SyncRoot) return tasks.Where(t => t.Item1 == solutionId).Select(t => t.Item2).ToList();
		}

		public ResourceGroupMetadata GetResourceGroupMetadata(Guid solutionId, int groupId, DateTime startDate, DateTime endDate)
		{
			var all = TasksOf(solutionId);
			return new ResourceGroupMetadata { CountOfCases = all.Select(t => t.MasterWorkflowInstanceId).Distinct().Count(), SumOfCasesEffort = all.Sum(t => t.Effort ?? 0) };
		}

		public IEnumerable<ActionResult> FetchTask(Guid solutionId, long activityInstanceId, int userId)
		{
			lock (SyncRoot) allocations[Tuple.Create(solutionId, activityInstanceId)] = userId;
			return new ActionResult[0];
		}

		public IEnumerable<ActionResult> ReturnTaskByUser(Guid solutionId, long activityInstanceId, int userId)
		{
			lock (SyncRoot)
			{
				if (AllocatedTo(solutionId, activityInstanceId) == userId)
					allocations.Remove(Tuple.Create(solutionId, activityInstanceId));
			}
			return new ActionResult[0];
		}

		public IEnumerable<ActionResult> ReturnTaskByTeamLeader(Guid solutionId, long activityInstanceId, int teamLeaderUserId)
		{
			lock (SyncRoot) allocations.Remove(Tuple.Create(solutionId, activityInstanceId));
			return new ActionResult[0];
		}

		public IDataReader GetView(ViewSettings settings)
		{
			var table = new DataTable();
			table.Columns.Add("TaskId", typeof(long));
			table.Columns.Add("CaseId", typeof(long));
			table.Columns.Add("Subject", typeof(string));
			table.Columns.Add("TotalRows", typeof(int));
			var all = TasksOf(((DynamicTasksViewSettings)settings).SolutionId);
			foreach (var task in all.Skip((settings.PageNum - 1) * settings.PageSize).Take(settings.PageSize))
				table.Rows.Add(task.ActivityInstanceId, task.MasterWorkflowInstanceId, task.Subject, all.Count);
			return table.CreateDataReader();
		}

		public List<object> GetColumnValues(string columnName, ViewSettings settings)
		{
			return TasksOf(((DynamicTasksViewSettings)settings).SolutionId).Select(t => (object)t.Subject).Distinct().ToList();
		}

		public bool CanFetchTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId) { throw NotServed(); }
		public bool CanReturnTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId, out bool asTeamLeader) { throw NotServed(); }
		public IEnumerable<ActionResult> ReallocateTask(Guid solutionId, IEnumerable<TaskAllocation> tasksAllocation, IEnumerable<int> allocateTo, bool reallocateAll) { throw NotServed(); }
		public IEnumerable<ActionResult> ReallocateCases(Guid solutionId, IEnumerable<long> cases, IEnumerable<int> allocateTo) { throw NotServed(); }
		public IEnumerable<ActionResult> ReassignTasksToRoles(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> roles) { throw NotServed(); }
		public IEnumerable<ActionResult> ReassignTasksToUsers(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> users) { throw NotServed(); }
		public IEnumerable<ActionResult> ResetTasksAssignments(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks) { throw NotServed(); }
		public IEnumerable<ActionResult> UpdateCaseAllocation(Guid solutionId, int rootResourceGroup, long masterWorkflowInstanceId, IEnumerable<int> groupsToAllocate, bool overrideExceptions) { throw NotServed(); }
		public IEnumerable<int> GetAsigneesOfDynamicTask(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId) { throw NotServed(); }
		public IEnumerable<int> GetGroupsDynamicTaskAllocatedTo(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId) { throw NotServed(); }
		public void UpdateDynamicTaskRoles(Guid dynamicTaskId, IEnumerable<string> roles) { throw NotServed(); }
		public bool CanUpdateCases(Guid solutionId, int rootGroupId, IEnumerable<long> cases, int userId, string role) { throw NotServed(); }
	}
}
