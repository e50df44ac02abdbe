/*
 * Checks that dynamic tasks added by the hot operations runtime can be read back through the
 * dynamic tasks view services. Each test builds an engine from the in-memory configuration of Run
 * and takes the runtime out of it with GetServiceWithCheck. It adds tasks for one or more
 * solutions, then queries a view service and compares the rows or column values. A solution the
 * ops manager service must look up goes into the static Definitions.Saved map, which the engine's
 * own Definitions instance reads; the other definition members throw.
 */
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
		/// The definition store of the tests: the solutions it was given, and no global variables.
		/// </summary>
		public sealed class Definitions : WorkflowEngineService, IWorkflowDefinitionService
		{
			/// <summary>
			/// Static because the engine builds its own Definitions from the type name in the
			/// configuration. A test fills this map directly, and that instance reads the same
			/// entries.
			/// </summary>
			internal static readonly Dictionary<Guid, Solution> Saved = new Dictionary<Guid, Solution>();

			/// <summary>
			/// The only lookup these tests need: a solution absent from Saved gives false and a
			/// null solution.
			/// </summary>
			public bool TryGetSolution(Guid solutionId, out Solution solution) { return Saved.TryGetValue(solutionId, out solution); }
			/// <summary>
			/// Answers with a new definition on every read, instead of throwing like the members
			/// below.
			/// </summary>
			public GlobalWorkflowDefinition GlobalVariables { get { return new GlobalWorkflowVariableDefinition(); } }

			/// <summary>
			/// Every member below throws this, so any engine path that reaches one ends the test
			/// with a NotSupportedException that names the cause.
			/// </summary>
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
		/// dynamic tasks view service, and the system database's stand-in's hot operations store in its persistence section.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// Test types go into the XML by assembly-qualified name so the loader finds them in
			// this assembly; the runtime and the tasks view service are named by type and
			// assembly. The persistence section lists the memory hot operations provider with the
			// literal connection string none.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>"
				+ "<add type=\"" + typeof(HotOperationsTests.Resources).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(Definitions).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.HotOperations.HotOperationRuntime, SelleZo.Sequence.HotOperations\" />"
				+ "<add type=\"SelleZo.Sequence.HotOperations.Views.DynamicTasksViewService, SelleZo.Sequence.HotOperations.Services\" />"
				+ "</services><persistence><database connectionString=\"none\" /><providers>"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryHotOperationDataProvider).AssemblyQualifiedName + "\" />"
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
				// This task belongs to a fresh solution, so the view's solution filter has
				// something to leave out: with it filtered, the totals stay at two, not three.
				hotOperations.AddSolutionTask(new HotOperationSolution(), new HotOperationsTests.TaskResult { MasterWorkflowInstanceId = 9, ActivityInstanceId = 90, Subject = "Another solution" });

				var view = engine.GetServiceWithCheck<IDynamicTasksViewService>();
				var settings = (DynamicTasksViewSettings)view.CreateViewSettings();
				settings.SolutionId = solution.Id;
				// Page size 1 and page 2 select the second of the solution's tasks in the order
				// they were added: activity 80 of case 8, not activity 70.
				settings.PageSize = 1;
				settings.PageNum = 2;
				List<ObjectDataRecord> records;
				// The reader is disposed once the records are copied into a list, so the
				// assertions below only read that list.
				using (ObjectDataReader reader = view.GetView(settings))
					records = reader.Cast<ObjectDataRecord>().ToList();

				// The second page of the solution's two tasks: one row here, two in all.
				Assert.Equal(new object[] { 80L, 8L, "Call the customer" }, new[] { records.Single()["TaskId"], records.Single()["CaseId"], records.Single()["Subject"] });
				// GetView writes the counts back into the settings it was given: CurrentRows is
				// the page's 1 row, and TotalRows is the solution's 2 tasks before paging.
				Assert.Equal(1, settings.CurrentRows);
				Assert.Equal(2, settings.TotalRows);

				// Column values use the same settings but ignore paging: both subjects come back
				// although the page holds one row, and the other solution's subject is left out.
				Assert.Equal(new object[] { "Check order 42", "Call the customer" },
					engine.GetServiceWithCheck<IDynamicTasksColumnValuesViewService>().GetColumnValues("Subject", settings));
			});
		}

		[Fact]
		public void TheOpsManagersAggregatedTasksServiceAsksTheViewForItsGroupInTheSolutionsRootGroup()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				// Root group 10 and the entry in Definitions.Saved let the ops manager service
				// find this solution by its Id.
				var solution = new HotOperationSolution { RootResourceGroup = new ObsResourceGroup { GroupId = 10 } };
				Definitions.Saved[solution.Id] = solution;
				engine.GetServiceWithCheck<IHotOperationRuntimeInternal>().AddSolutionTask(solution, new HotOperationsTests.TaskResult { MasterWorkflowInstanceId = 7, ActivityInstanceId = 70, Subject = "Check order 42" });

				// This task is added to a solution that is never saved, so a lookup that ignored
				// the solution would list its subject as a second value.
				engine.GetServiceWithCheck<IHotOperationRuntimeInternal>().AddSolutionTask(new HotOperationSolution(), new HotOperationsTests.TaskResult { MasterWorkflowInstanceId = 9, ActivityInstanceId = 90, Subject = "Another solution" });

				// The request's solution reaches the view's settings: the store lists that solution's tasks.
				var request = new OpsManagerTasksViewRequest { SolutionId = solution.Id, GroupId = 12 };
				// The request names group 12, not the root group 10, yet the task still comes
				// back; only the saved solution's subject is listed.
				Assert.Equal(new object[] { "Check order 42" }, new OpsManagerAggregatedTasksService().GetColumnValues("Subject", request));

				// No solution asked for: no list.
				Assert.Null(new OpsManagerAggregatedTasksService().GetColumnValues("Subject", new OpsManagerTasksViewRequest()));
			});
		}
	}
}
