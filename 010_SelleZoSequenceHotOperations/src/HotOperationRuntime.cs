/*
 * Engine service for hot operations. Once started, it builds a resource group manager, fetches the
 * data provider, sets up a retry policy and a combined resource manager, and then starts a
 * listener that tracks registered solutions. Most data calls (case and task records, allocations,
 * fetching and returning tasks, task roles, assignee and group lookups) run inside that one retry,
 * so failures recognised by the provider's ErrorDetection are retried. Solutions register and
 * unregister through the listener, which also answers solution-state lookups. Members that use the
 * provider, the manager or the retry depend on OnStarted having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.Diagnostics;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations
{
	public sealed class HotOperationRuntime
		: WorkflowEngineService, IHotOperationRuntime, IHotOperationRuntimeInternal
	{
		private IResourceGroupManager resourceGroupManager;
		private IHotOperationDataProvider dataProvider;
		private WorkflowExecutionListener executionListener;
		/// <summary>
		/// Resolved lazily by EnsureWorkflowDefinitionService the first time metadata is requested.
		/// </summary>
		private IWorkflowDefinitionService definitionService;
		private ResourceManager resourceManager;
		/// <summary>
		/// Shared by every retried call below; it is set only in OnStarted.
		/// </summary>
		private Retry executionRetry;

		public IResourceGroupManager ResourceGroupManager
		{
			get { return this.resourceGroupManager; }
		}

		public ResourceManager ResourceManager
		{
			get { return this.resourceManager; }
		}

		/// <summary>
		/// The engine of the service, for the runtime's execution listener.
		/// </summary>
		internal new IWorkflowEngine Engine
		{
			get { return base.Engine; }
		}

		internal HotOperationRuntime()
		{
			this.executionListener = new WorkflowExecutionListener(this);
		}

		/// <summary>
		/// Order matters: the retry policy needs dataProvider.ErrorDetection, so the provider is
		/// fetched first, and the listener starts only after all other fields are set.
		/// </summary>
		protected override void OnStarted()
		{
			this.resourceGroupManager = new ObsResourceGroupManager(this.Engine);
			this.dataProvider = this.Engine.GetDataProvider<IHotOperationDataProvider>();
			// Allows up to 30 retries one second apart, so a call that keeps failing spends about
			// 30 seconds in backoff before giving up.
			this.executionRetry = Retry.Create(
				new Retry.FixedRetryBackoffPolicy(maxRetryCount: 30, backoff: TimeSpan.FromSeconds(1)),
				this.dataProvider.ErrorDetection);
			InitailizeResourceManager();
			this.executionListener.Start();
			base.OnStarted();
		}

		protected override void OnStopping()
		{
			this.executionListener.Stop();
			base.OnStopping();
		}

		/// <summary>
		/// Writes the plan's chosen group ids for the master workflow instance, then traces the
		/// ActionResults the provider returns. failedAllocations starts empty because the lambda
		/// assigns it, and only the last attempt's result is traced.
		/// </summary>
		private void UpdateCaseAllocation(HotOperationSolution solution, IPlanExecutionResult executionResult)
		{
			DiagnosticUtility.HotOperationRuntimeTraceUpdateCaseAllocationStarted(executionResult);
			var failedAllocations = Enumerable.Empty<ActionResult>();
			this.executionRetry.Execute<object>(()=> {
				failedAllocations = this.dataProvider.UpdateCaseAllocation(
						solution.Id,
						solution.RootResourceGroup.Id,
						executionResult.MasterWorkflowInstanceId,
						executionResult.Allocations.Select(g => g.GroupId),
						overrideExceptions: false);
				return null;
			});
			
			DiagnosticUtility.TraceUpdateCaseAllocationEnded(
				solution.Id,
				executionResult.MasterWorkflowInstanceId,
				failedAllocations
				);
		}

		private void RegisterSolution(HotOperationSolution solution)
		{
			this.executionListener.RegisterSolution(solution);
		}

		private void UnregisterSolution(HotOperationSolution solution)
		{
			this.executionListener.UnregisterSolution(solution);
		}

		private void EnsureWorkflowDefinitionService()
		{
			if (this.definitionService == null)
			{
				this.definitionService = this.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
			}
		}

		/// <summary>
		/// Wraps the engine's global resources and the HotOperations resource set in one
		/// MixedResXResourceManager, with the global one passed first.
		/// </summary>
		private void InitailizeResourceManager()
		{
			var resourceManagerProvider = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>();
			this.resourceManager = resourceManagerProvider.GetGlobalResourceManager();
			ResourceManager solutionResManager = resourceManagerProvider.GetResourceManager("HotOperations", "Sequence\\HotOperations");
			this.resourceManager = new Resources.MixedResXResourceManager(this.resourceManager, solutionResManager);
		}

		#region IHotOperationRuntimeInternal Members

		/// <summary>
		/// A new HotOperationEntityDataProvider is built for each call; only the insert itself is
		/// retried.
		/// </summary>
		void IHotOperationRuntimeInternal.AddSolutionCase(HotOperationSolution solution, long workflowInstanceId)
		{
			var helper = new HotOperationEntityDataProvider(solution, this.Engine);
			this.executionRetry.Execute<object>(() =>
				{
					helper.AddSolutionCase(workflowInstanceId);
					return null;
				});
		}

		/// <summary>
		/// Failures are traced once the retry gives up and are then rethrown unchanged. The end
		/// trace runs only on success.
		/// </summary>
		void IHotOperationRuntimeInternal.AddSolutionTask(HotOperationSolution solution, IDynamicTaskActivityExecutionResult executionResult)
		{
			DiagnosticUtility.TraceAddSolutionTaskStarting(executionResult);
			try
			{
				this.executionRetry.Execute<object>(() =>
					{
						this.dataProvider.AddDynamicTask(solution.Id, executionResult);
						return null;
					});
			}
			catch (Exception ex)
			{
				DiagnosticUtility.TraceAddSolutionTaskFailed(executionResult, ex);
				throw;
			}
			DiagnosticUtility.TraceAddSolutionTaskEnded(executionResult);
		}

		void IHotOperationRuntimeInternal.UpdateSolutionTaskCompletionDate(HotOperationSolution solution, long activityInstanceId, DateTime? completionDate)
		{
			var helper = new HotOperationEntityDataProvider(solution, this.Engine);
			this.executionRetry.Execute<object>(() =>
				{
					helper.UpdateTaskCompletion(activityInstanceId, completionDate);
					return null;
				});
		}

		void IHotOperationRuntimeInternal.UpdateCaseAllocation(HotOperationSolution solution, IPlanExecutionResult executionResult)
		{
			this.UpdateCaseAllocation(solution, executionResult);
		}

		void IHotOperationRuntimeInternal.FetchActivityInstance(Guid solutionId, long activityInstanceId, int userId)
		{
			this.executionRetry.Execute<object>(() =>
				{
					this.dataProvider.FetchTask(solutionId, activityInstanceId, userId);
					return null;
				});
		}

		/// <summary>
		/// The asTeamLeader branch sits inside the retried lambda, so every attempt makes the same
		/// provider call.
		/// </summary>
		void IHotOperationRuntimeInternal.ReturnActivityInstance(Guid solutionId, long activityInstanceId, int userId, bool asTeamLeader)
		{
			this.executionRetry.Execute<object>(() =>
				{
					if (asTeamLeader)
					{
						this.dataProvider.ReturnTaskByTeamLeader(solutionId, activityInstanceId, userId);
					}
					else
					{
						this.dataProvider.ReturnTaskByUser(solutionId, activityInstanceId, userId);
					}
					return null;
				});
		}

		void IHotOperationRuntimeInternal.RegisterSolution(HotOperationSolution solution)
		{
			this.RegisterSolution(solution);
		}

		void IHotOperationRuntimeInternal.UnregisterSolution(HotOperationSolution solution)
		{
			this.UnregisterSolution(solution);
		}

		HotOperationSolutionState IHotOperationRuntimeInternal.GetSolutionState(Workflow masterWorkflow)
		{
			return this.executionListener.GetState(masterWorkflow);
		}

		IHotOperationDataProvider IHotOperationRuntimeInternal.GetDataProvider()
		{
			return dataProvider;
		}

		#endregion

		#region IHotOperationRuntime Members

		IHotOperationExecutor IHotOperationRuntime.GetExecutor(Guid solutionId)
		{
			return HotOperationSolutionExecutor.GetExecutor(solutionId, this.Engine);
		}

		IEnumerable<ResourceGroupInfo> IHotOperationRuntime.GetResourceGroups(int rootGroupId)
		{
			return this.resourceGroupManager.GetResourcesInfo(rootGroupId);
		}

		/// <summary>
		/// Queries the current calendar month of the engine clock. For a 30-day month the range
		/// runs from day 1 at 00:00:00 to day 30 at 23:59:59, and DaysInMonth covers the leap-year
		/// February.
		/// </summary>
		ResourceGroupMetadata IHotOperationRuntime.GetResourceGroupMetadata(Guid solutionId, int groupId)
		{
			DateTime now = WorkflowRuntime.Engine.GetEngineTime();
			// SpecifyKind only relabels the Kind as UTC; the clock value itself is not converted.
			DateTime startDate = DateTime.SpecifyKind(new DateTime(now.Year, now.Month, 1, 0, 0, 0), DateTimeKind.Utc); 
			DateTime endDate = DateTime.SpecifyKind(new DateTime(now.Year, now.Month, DateTime.DaysInMonth(now.Year, now.Month), 23, 59, 59), DateTimeKind.Utc);
			ResourceGroupMetadata result = this.dataProvider.GetResourceGroupMetadata(solutionId, groupId, startDate, endDate);
			// After the query, CaseBaseEffort is overwritten from the solution's Effort, which may
			// be null.
			this.EnsureWorkflowDefinitionService();
			HotOperationSolution solution = this.definitionService.GetHotOperationSolution(solutionId);
			result.CaseBaseEffort = solution.Effort;
			return result;
		}

		/// <summary>
		/// An iterator: nothing runs, not even the retried query, until the caller enumerates. Each
		/// id is then turned into a UserView through IObsService.
		/// </summary>
		IEnumerable<UserView> IHotOperationRuntimeInternal.GetAsigneesOfDynamicTask(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId)
		{
			var obsService = this.Engine.GetService<IObsService>();
			IEnumerable<int> dynamicTaskAssignees = this.executionRetry.Execute(
				() => {
					return this.dataProvider.GetAsigneesOfDynamicTask(solutionId, groupId, masterWorkflowSpaceId, activityInstanceId);
				});
			foreach (var userId in dynamicTaskAssignees) {
				yield return new UserView(obsService.GetUserByUserId(userId));
			}
		}

		/// <summary>
		/// Uses the same deferred pattern, yielding one GroupView for each group id.
		/// </summary>
		IEnumerable<GroupView> IHotOperationRuntimeInternal.GetGroupsDynamicTaskAllocatedTo(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId)
		{
			var obsService = this.Engine.GetService<IObsService>();
			IEnumerable<int> dynamicTaskGroups = this.executionRetry.Execute(
				() => {
					return this.dataProvider.GetGroupsDynamicTaskAllocatedTo(solutionId, groupId, masterWorkflowSpaceId, activityInstanceId);
				});
			foreach (var gId in dynamicTaskGroups)
			{
				yield return new GroupView(obsService.GetGroupById(gId));
			}
		}

		void IHotOperationRuntimeInternal.UpdateDynamicTaskRoles(Guid dynamicTaskId, IEnumerable<string> roles)
		{
			this.executionRetry.Execute<object>(() =>
				{
					this.dataProvider.UpdateDynamicTaskRoles(dynamicTaskId, roles);
					return null;
				});
		}

		#endregion
	}
}
