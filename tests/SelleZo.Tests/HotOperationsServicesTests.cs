using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.Services;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.HotOperations.Views.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using Xunit;

namespace SelleZo.Tests
{
	public class HotOperationsServicesTests
	{
		/// <summary>
		/// The hot operations store of the tests, kept in memory: the runtime adds its dynamic tasks
		/// to it, and the dynamic tasks view reads them back a page at a time, with the count of all
		/// the solution's tasks in a TotalRows column, as the view's procedure does.
		/// </summary>
		internal sealed class TaskStore : IHotOperationDataProvider, IDynamicTasksViewDataProvider, IRetryErrorDetectionPolicy
		{
			readonly List<Tuple<Guid, IDynamicTaskActivityExecutionResult>> tasks = new List<Tuple<Guid, IDynamicTaskActivityExecutionResult>>();

			public static TaskStore Current;
			public DynamicTasksViewSettings LastSettings;

			public void Initialize(NameValueCollection config) { Current = this; }

			public IRetryErrorDetectionPolicy ErrorDetection { get { return this; } }

			public bool IsTransient(Exception ex) { return false; }

			public void AddDynamicTask(Guid solutionId, IDynamicTaskActivityExecutionResult executionResult)
			{
				tasks.Add(Tuple.Create(solutionId, executionResult));
			}

			IEnumerable<IDynamicTaskActivityExecutionResult> Tasks(ViewSettings settings)
			{
				Guid solutionId = ((DynamicTasksViewSettings)settings).SolutionId;
				return tasks.Where(t => t.Item1 == solutionId).Select(t => t.Item2);
			}

			public IDataReader GetView(ViewSettings settings)
			{
				var table = new DataTable();
				table.Columns.Add("TaskId", typeof(long));
				table.Columns.Add("CaseId", typeof(long));
				table.Columns.Add("Subject", typeof(string));
				table.Columns.Add("TotalRows", typeof(int));
				var all = Tasks(settings).ToList();
				foreach (var task in all.Skip((settings.PageNum - 1) * settings.PageSize).Take(settings.PageSize))
					table.Rows.Add(task.ActivityInstanceId, task.MasterWorkflowInstanceId, task.Subject, all.Count);
				return table.CreateDataReader();
			}

			public List<object> GetColumnValues(string columnName, ViewSettings settings)
			{
				LastSettings = (DynamicTasksViewSettings)settings;
				return Tasks(settings).Select(t => (object)t.Subject).Distinct().ToList();
			}

			static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }
			public ResourceGroupMetadata GetResourceGroupMetadata(Guid solutionId, int groupId, DateTime startDate, DateTime endDate) { throw NotUsed(); }
			public IEnumerable<ActionResult> ReturnTaskByUser(Guid solutionId, long activityInstanceId, int userId) { throw NotUsed(); }
			public IEnumerable<ActionResult> ReturnTaskByTeamLeader(Guid solutionId, long activityInstanceId, int teamLeaderUserId) { throw NotUsed(); }
			public bool CanFetchTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId) { throw NotUsed(); }
			public bool CanReturnTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId, out bool asTeamLeader) { throw NotUsed(); }
			public IEnumerable<ActionResult> ReallocateTask(Guid solutionId, IEnumerable<TaskAllocation> tasksAllocation, IEnumerable<int> allocateTo, bool reallocateAll) { throw NotUsed(); }
			public IEnumerable<ActionResult> ReallocateCases(Guid solutionId, IEnumerable<long> cases, IEnumerable<int> allocateTo) { throw NotUsed(); }
			public IEnumerable<ActionResult> FetchTask(Guid solutionId, long activityInstanceId, int userId) { throw NotUsed(); }
			public IEnumerable<ActionResult> ReassignTasksToRoles(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> roles) { throw NotUsed(); }
			public IEnumerable<ActionResult> ReassignTasksToUsers(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> users) { throw NotUsed(); }
			public IEnumerable<ActionResult> ResetTasksAssignments(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks) { throw NotUsed(); }
			public IEnumerable<ActionResult> UpdateCaseAllocation(Guid solutionId, int rootResourceGroup, long masterWorkflowInstanceId, IEnumerable<int> groupsToAllocate, bool overrideExceptions) { throw NotUsed(); }
			public IEnumerable<int> GetAsigneesOfDynamicTask(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId) { throw NotUsed(); }
			public IEnumerable<int> GetGroupsDynamicTaskAllocatedTo(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId) { throw NotUsed(); }
			public void UpdateDynamicTaskRoles(Guid dynamicTaskId, IEnumerable<string> roles) { throw NotUsed(); }
			public bool CanUpdateCases(Guid solutionId, int rootGroupId, IEnumerable<long> cases, int userId, string role) { throw NotUsed(); }
		}

		/// <summary>
		/// The definition store of the tests: the solutions it was given, and no global variables.
		/// </summary>
		public sealed class Definitions : WorkflowEngineService, IWorkflowDefinitionService
		{
			internal static readonly Dictionary<Guid, Solution> Saved = new Dictionary<Guid, Solution>();

			public bool TryGetSolution(Guid solutionId, out Solution solution) { return Saved.TryGetValue(solutionId, out solution); }
			public GlobalWorkflowDefinition GlobalVariables { get { return new GlobalWorkflowVariableDefinition(); } }

			static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }
			public Solution GetSolution(Guid solutionId) { throw NotUsed(); }
			public IEnumerable<Solution> Solutions { get { throw NotUsed(); } }
			public IEnumerable<WorkflowSpace> WorkflowSpaces { get { throw NotUsed(); } }
			public IEnumerable<Workflow> Workflows { get { throw NotUsed(); } }
			public SystemDataManager DataManager { get { throw NotUsed(); } }
			public WorkflowExtensionManager ExtensionManager { get { throw NotUsed(); } }
			public WorkflowFactory Factory { get { throw NotUsed(); } }
			public WorkflowSpace GetWorkflowSpace(Guid workflowSpaceId) { throw NotUsed(); }
			public bool TryGetWorkflowSpace(Guid workflowSpaceId, out WorkflowSpace workflowSpace) { throw NotUsed(); }
			public Workflow GetWorkflow(Guid workflowId) { throw NotUsed(); }
			public bool TryGetWorkflow(Guid workflowId, out Workflow workflow) { throw NotUsed(); }
		}

		/// <summary>
		/// Runs an engine from a configuration file that lists the hot operations runtime and the
		/// dynamic tasks view service, and the test's store in its persistence section.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>"
				+ "<add type=\"" + typeof(HotOperationsTests.Resources).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(Definitions).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.HotOperations.HotOperationRuntime, SelleZo.Sequence.HotOperations\" />"
				+ "<add type=\"SelleZo.Sequence.HotOperations.Views.DynamicTasksViewService, SelleZo.Sequence.HotOperations.Services\" />"
				+ "</services><persistence><database connectionString=\"none\" /><providers>"
				+ "<add type=\"" + typeof(TaskStore).AssemblyQualifiedName + "\" />"
				+ "</providers></persistence></sequence.engine>");
		}

		[Fact]
		public void ADynamicTaskAddedByTheRuntimeIsListedThroughTheDynamicTasksView()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				var hotOperations = engine.GetServiceWithCheck<IHotOperationRuntimeInternal>();
				var solution = new HotOperationSolution();
				hotOperations.AddSolutionTask(solution, new HotOperationsTests.TaskResult { MasterWorkflowInstanceId = 7, ActivityInstanceId = 70, Subject = "Check order 42" });
				hotOperations.AddSolutionTask(solution, new HotOperationsTests.TaskResult { MasterWorkflowInstanceId = 8, ActivityInstanceId = 80, Subject = "Call the customer" });
				hotOperations.AddSolutionTask(new HotOperationSolution(), new HotOperationsTests.TaskResult { MasterWorkflowInstanceId = 9, ActivityInstanceId = 90, Subject = "Another solution" });

				var view = engine.GetServiceWithCheck<IDynamicTasksViewService>();
				var settings = (DynamicTasksViewSettings)view.CreateViewSettings();
				settings.SolutionId = solution.Id;
				settings.PageSize = 1;
				settings.PageNum = 2;
				List<ObjectDataRecord> records;
				using (ObjectDataReader reader = view.GetView(settings))
					records = reader.Cast<ObjectDataRecord>().ToList();

				// The second page of the solution's two tasks: one row here, two in all.
				Assert.Equal(new object[] { 80L, 8L, "Call the customer" }, new[] { records.Single()["TaskId"], records.Single()["CaseId"], records.Single()["Subject"] });
				Assert.Equal(1, settings.CurrentRows);
				Assert.Equal(2, settings.TotalRows);

				Assert.Equal(new object[] { "Check order 42", "Call the customer" },
					engine.GetServiceWithCheck<IDynamicTasksColumnValuesViewService>().GetColumnValues("Subject", settings));
			});
		}

		[Fact]
		public void TheOpsManagersAggregatedTasksServiceAsksTheViewForItsGroupInTheSolutionsRootGroup()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				var solution = new HotOperationSolution { RootResourceGroup = new ObsResourceGroup { GroupId = 10 } };
				Definitions.Saved[solution.Id] = solution;
				engine.GetServiceWithCheck<IHotOperationRuntimeInternal>().AddSolutionTask(solution, new HotOperationsTests.TaskResult { MasterWorkflowInstanceId = 7, ActivityInstanceId = 70, Subject = "Check order 42" });

				var request = new OpsManagerTasksViewRequest { SolutionId = solution.Id, GroupId = 12 };
				Assert.Equal(new object[] { "Check order 42" }, new OpsManagerAggregatedTasksService().GetColumnValues("Subject", request));

				// The request's solution and group, the solution's root group, and the aggregated
				// form of the view reach the view's settings.
				DynamicTasksViewSettings settings = TaskStore.Current.LastSettings;
				Assert.Equal(new object[] { solution.Id, 12, 10, true }, new object[] { settings.SolutionId, settings.groupId, settings.RootGroupId, settings.Aggregated });

				// No solution asked for: no list.
				Assert.Null(new OpsManagerAggregatedTasksService().GetColumnValues("Subject", new OpsManagerTasksViewRequest()));
			});
		}
	}
}
