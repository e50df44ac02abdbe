/*
 * Exercises the hot operations runtime against a test definition store and the in-memory hot
 * operations data provider. It covers saving and reading back a solution, retrying a dynamic task
 * insert after transient errors, returning fetched tasks as a user or a team leader, and
 * validating allocation plans. Run builds the engine with the runtime, SolutionStore and Resources
 * as services and a chosen data provider. Tests then call the runtime and check either its answers
 * or the memory provider's static lookups TasksOf and AllocatedTo. FailingHotOperations is steered
 * by static fields that each test resets before use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml;
using SelleZo.Sequence;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using Xunit;

namespace SelleZo.Tests
{
	public class HotOperationsTests
	{
		/// <summary>
		/// Members built on this mark the parts of an interface the engine must not reach in these
		/// tests; a call to one shows up as a NotSupportedException.
		/// </summary>
		static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }

		/// <summary>
		/// The definition store of the tests: a solution is saved as its XML and read back from it.
		/// </summary>
		public sealed class SolutionStore : WorkflowEngineService, IWorkflowDefinitionService
		{
			/// <summary>
			/// Keyed by solution Id. Holding XML instead of objects makes every read a freshly
			/// deserialized copy.
			/// </summary>
			readonly Dictionary<Guid, string> saved = new Dictionary<Guid, string>();

			/// <summary>
			/// Serializes the whole solution with the workflow element serializer; saving the same
			/// Id again replaces the earlier XML.
			/// </summary>
			public void Save(Solution solution)
			{
				var text = new StringWriter();
				using (XmlWriter writer = XmlWriter.Create(text))
					new XmlWorkflowElementSerializer().Serialize(writer, solution);
				saved[solution.Id] = text.ToString();
			}

			/// <summary>
			/// Returns false with a null solution for an Id that was never saved. Otherwise it
			/// parses the stored XML, so changes to the returned object never reach the store.
			/// </summary>
			public bool TryGetSolution(Guid solutionId, out Solution solution)
			{
				solution = null;
				string xml;
				if (!saved.TryGetValue(solutionId, out xml))
					return false;
				using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
					solution = (Solution)new XmlWorkflowElementSerializer().Deserialize(reader);
				return true;
			}

			/// <summary>
			/// Ignores the Boolean result: an unknown Id gives null, not an exception.
			/// </summary>
			public Solution GetSolution(Guid solutionId)
			{
				Solution solution;
				TryGetSolution(solutionId, out solution);
				return solution;
			}

			public IEnumerable<Solution> Solutions { get { throw NotUsed(); } }
			public IEnumerable<WorkflowSpace> WorkflowSpaces { get { throw NotUsed(); } }
			public IEnumerable<Workflow> Workflows { get { throw NotUsed(); } }
			public SystemDataManager DataManager { get { throw NotUsed(); } }
			public WorkflowExtensionManager ExtensionManager { get { throw NotUsed(); } }
			public WorkflowFactory Factory { get { throw NotUsed(); } }
			public GlobalWorkflowDefinition GlobalVariables { get { throw NotUsed(); } }
			public WorkflowSpace GetWorkflowSpace(Guid workflowSpaceId) { throw NotUsed(); }
			public bool TryGetWorkflowSpace(Guid workflowSpaceId, out WorkflowSpace workflowSpace) { throw NotUsed(); }
			public Workflow GetWorkflow(Guid workflowId) { throw NotUsed(); }
			public bool TryGetWorkflow(Guid workflowId, out Workflow workflow) { throw NotUsed(); }
		}

		/// <summary>
		/// The resource managers the runtime layers its own over at start. The engine's own read the
		/// process configuration, which System.Web (used by other tests here) takes over under Mono;
		/// FixupsTests starts the runtime on them in an application domain of its own.
		/// </summary>
		public sealed class Resources : WorkflowEngineService, IResourceManagerProvider
		{
			/// <summary>
			/// Both managers load from this test assembly. The base name is passed through and the
			/// virtual path is ignored.
			/// </summary>
			public ResourceManager GetGlobalResourceManager() { return new ResourceManager("Global", typeof(Resources).Assembly); }
			public ResourceManager GetResourceManager(string baseName, string virtualPath) { return new ResourceManager(baseName, typeof(Resources).Assembly); }
		}

		/// <summary>
		/// A plain carrier for the execution result that the runtime passes to the data provider.
		/// The tests set only the ids and the subject, and leave DueDate, Effort and Prioritization
		/// at their defaults.
		/// </summary>
		internal sealed class TaskResult : IDynamicTaskActivityExecutionResult
		{
			public long ActivityInstanceId { get; set; }
			public DateTime? DueDate { get; set; }
			public int? Effort { get; set; }
			public long MasterWorkflowInstanceId { get; set; }
			public int Prioritization { get; set; }
			public string Subject { get; set; }
		}

		/// <summary>
		/// Runs an engine from a configuration file that lists the hot operations runtime and the
		/// test's services, and in its persistence section the system database's stand-in (or the provider given).
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// The default provider is the in-memory hot operations store.
			return Run(runtime, typeof(SystemDatabase.MemoryHotOperationDataProvider));
		}

		/// <summary>
		/// The provider type goes into the persistence section by assembly-qualified name, which
		/// lets a test put FailingHotOperations in place of the memory store.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime, Type provider)
		{
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>"
				+ "<add type=\"" + typeof(Resources).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SolutionStore).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.HotOperations.HotOperationRuntime, SelleZo.Sequence.HotOperations\" />"
				+ "</services><persistence><database connectionString=\"none\" /><providers>"
				+ "<add type=\"" + provider.AssemblyQualifiedName + "\" />"
				+ "</providers></persistence></sequence.engine>");
		}

		[Fact]
		public void ASavedSolutionIsReadBackThroughTheHotOperationsRuntime()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				// Effort 40 and root group 10 are what the metadata and the read-back copy are
				// checked against below.
				var solution = new HotOperationSolution { Effort = 40, RootResourceGroup = new ObsResourceGroup { GroupId = 10 } };
				// A new solution gets its default plan and its data model of case and task tables.
				Assert.True(solution.Plans.Cast<Plan>().Single().IsDefault);
				Assert.Equal("HotOperations", solution.Container);
				// Saved before the metadata call, because that call takes the effort from the
				// stored solution, which it finds by Id.
				engine.GetServiceWithCheck<SolutionStore>().Save(solution);

				// Three cases of the solution have tasks in the store.
				foreach (long caseId in new long[] { 7, 8, 9 })
					engine.GetServiceWithCheck<IHotOperationRuntimeInternal>().AddSolutionTask(solution, new TaskResult { MasterWorkflowInstanceId = caseId, ActivityInstanceId = caseId * 10, Subject = "Check order " + caseId });
				IHotOperationRuntime hotOperations = engine.GetServiceWithCheck<IHotOperationRuntime>();
				// Asks for group 10, the solution's root group.
				ResourceGroupMetadata metadata = hotOperations.GetResourceGroupMetadata(solution.Id, 10);

				// The effort comes from the saved solution, the rest from the store.
				Assert.Equal((short?)40, metadata.CaseBaseEffort);
				Assert.Equal(3, metadata.CountOfCases);

				// Goes through the engine's definition service, here SolutionStore, so the object
				// is rebuilt from the stored XML and NotSame holds.
				var readBack = (HotOperationSolution)engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetSolution(solution.Id);
				Assert.NotSame(solution, readBack);
				Assert.Equal(10, readBack.RootResourceGroup.Id);
				// Equal plan Ids show that the default plan kept its identity through the XML
				// round trip. The table names are then tblHotOps_, the Id in N format (32 hex
				// digits, no hyphens), an underscore, and Cases, Tasks, AllocatedTasks or
				// AllocatedCases, in that order.
				Assert.Equal(solution.Plans.Cast<Plan>().Single().Id, readBack.Plans.Cast<Plan>().Single().Id);
				// Its data model keeps one table a solution for its cases, tasks and allocations.
				Assert.Equal(new[] { "Cases", "Tasks", "AllocatedTasks", "AllocatedCases" }.Select(t => "tblHotOps_" + solution.Id.ToString("N") + "_" + t),
					((EntityDataModel)readBack.DataModel).DataSources.Cast<DbTableDataSourceDefinition>().Select(d => d.TableName));
			});
		}

		/// <summary>
		/// The stand-in's hot operations store behind a database that first fails as the test says: a number of
		/// transient errors (a deadlock victim's timeout), then the error given, before adding a dynamic task.
		/// </summary>
		internal sealed class FailingHotOperations : IHotOperationDataProvider, IRetryErrorDetectionPolicy
		{
			/// <summary>
			/// Static because the engine creates the provider from its type name. Tests steer that
			/// instance through these fields and must set them first, since they keep their values
			/// from earlier runs.
			/// </summary>
			internal static int TransientFailures;
			internal static Exception Failure;
			/// <summary>
			/// Counts every AddDynamicTask call, whether it fails or not.
			/// </summary>
			internal static int Attempts;
			/// <summary>
			/// Successful adds go to a memory store. Its tasks are read back through the static
			/// TasksOf, so the test needs no reference to this instance.
			/// </summary>
			readonly IHotOperationDataProvider store = new SystemDatabase.MemoryHotOperationDataProvider();

			public void Initialize(NameValueCollection config) { store.Initialize(config); }
			/// <summary>
			/// The provider is its own retry policy.
			/// </summary>
			public IRetryErrorDetectionPolicy ErrorDetection { get { return this; } }
			/// <summary>
			/// Only TimeoutException counts as transient, so an InvalidOperationException set in
			/// Failure is never retried.
			/// </summary>
			public bool IsTransient(Exception ex) { return ex is TimeoutException; }

			/// <summary>
			/// Worked case: with TransientFailures at 1 and Failure null, the first call throws a
			/// timeout and drops the counter to 0, and the retry stores the task, so Attempts ends
			/// at 2. The transient count is used up before Failure is checked.
			/// </summary>
			public void AddDynamicTask(Guid solutionId, IDynamicTaskActivityExecutionResult executionResult)
			{
				Attempts++;
				if (TransientFailures > 0)
				{
					TransientFailures--;
					throw new TimeoutException("deadlock victim");
				}
				if (Failure != null)
					throw Failure;
				store.AddDynamicTask(solutionId, executionResult);
			}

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

		[Fact]
		public void ADynamicTaskIsAddedAgainAfterATransientErrorAndOtherErrorsSurface()
		{
			TestEngines.WithEngine(runtime => Run(runtime, typeof(FailingHotOperations)), engine =>
			{
				var hotOperations = engine.GetServiceWithCheck<IHotOperationRuntimeInternal>();
				var solution = new HotOperationSolution();
				var task = new TaskResult { MasterWorkflowInstanceId = 7, ActivityInstanceId = 70, Subject = "Check order 42" };

				// These statics persist between tests, so all three are set before the first call.
				FailingHotOperations.Attempts = 0;
				FailingHotOperations.Failure = null;
				FailingHotOperations.TransientFailures = 1;
				hotOperations.AddSolutionTask(solution, task);
				// One transient failure plus the successful retry.
				Assert.Equal(2, FailingHotOperations.Attempts);
				// Exactly one task, activity 70: the failed attempt left nothing behind.
				Assert.Equal(new long[] { 70 }, SystemDatabase.MemoryHotOperationDataProvider.TasksOf(solution.Id).Select(t => t.ActivityInstanceId));

				FailingHotOperations.Attempts = 0;
				FailingHotOperations.Failure = new InvalidOperationException("no such solution");
				// Assert.Same checks that the runtime lets the provider's own exception object
				// through, not a wrapper.
				Assert.Same(FailingHotOperations.Failure, Assert.Throws<InvalidOperationException>(() => hotOperations.AddSolutionTask(solution, task)));
				// A single attempt, because the error is not transient. TransientFailures is still
				// 0 from the first part.
				Assert.Equal(1, FailingHotOperations.Attempts);
				// Still only the task from the first part.
				Assert.Single(SystemDatabase.MemoryHotOperationDataProvider.TasksOf(solution.Id));
			});
		}

		[Fact]
		public void ATeamLeadersReturnTakesTheTeamLeaderPath()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				var hotOperations = engine.GetServiceWithCheck<IHotOperationRuntimeInternal>();
				// A new Guid keeps this test's allocations apart from other entries in the static
				// memory store.
				Guid solutionId = Guid.NewGuid();
				// User 9 now holds activity 70 and user 6 holds activity 71.
				hotOperations.FetchActivityInstance(solutionId, 70, 9);
				hotOperations.FetchActivityInstance(solutionId, 71, 6);

				// The team leader frees the task another user holds; a user only the task the user holds.
				hotOperations.ReturnActivityInstance(solutionId, 70, 5, true);
				// User 5, without the team leader flag, does not hold 71, so its allocation to
				// user 6 stays.
				hotOperations.ReturnActivityInstance(solutionId, 71, 5, false);
				Assert.Null(SystemDatabase.MemoryHotOperationDataProvider.AllocatedTo(solutionId, 70));
				Assert.Equal(6, SystemDatabase.MemoryHotOperationDataProvider.AllocatedTo(solutionId, 71));
				// User 6, the holder, returns the task, which frees it.
				hotOperations.ReturnActivityInstance(solutionId, 71, 6, false);
				Assert.Null(SystemDatabase.MemoryHotOperationDataProvider.AllocatedTo(solutionId, 71));
			});
		}
	
		/// <summary>
		/// Every rule built here fires on a constant true condition, and its THEN statement
		/// allocates each listed group id, so Rule("x", 11, 12) covers groups 11 and 12.
		/// </summary>
		static AllocationRule Rule(string name, params int[] groups)
		{
			var then = new ResourceGroupAllocationStatement();
			foreach (int group in groups)
				then.Groups.Add(new ObsResourceGroup { GroupId = group });
			return new AllocationRule { Name = name, IfCondition = SqExpression.Object("true"), ThenStatement = then };
		}

		/// <summary>
		/// Runs the element's validator with an empty service container and returns the error texts
		/// in the order the validator added them.
		/// </summary>
		static string[] Validate(WorkflowElement element)
		{
			var services = new System.ComponentModel.Design.ServiceContainer();
			var context = new ValidationContext(services);
			Validator.GetValidator(element, services).Validate(context);
			return context.Errors.Cast<ValidationError>().Select(e => e.ErrorText).ToArray();
		}

		[Fact]
		public void APlanNeedsARuleAndAGroupIsAllocatedByOneRuleOnly()
		{
			var plan = new Plan();
			// An empty plan fails on the rule count alone.
			Assert.Equal(new[] { "The plan must hold at least one allocation rule." }, Validate(plan));

			plan.AllocationRuleSet.Items.Add(Rule("Large orders", 10, 11));
			plan.AllocationRuleSet.Items.Add(Rule("Exports", 11, 12));
			plan.AllocationRuleSet.Items.Add(Rule("Returns", 13));
			// Group 11 is in both the first and the second rule, so it alone is reported; groups
			// 10, 12 and 13 are each allocated once.
			Assert.Equal(new[] { "The group \"11\" is allocated by more than one rule." }, Validate(plan));

			// A rule's own fields: the name and the THEN statement are mandatory.
			var unnamed = new AllocationRule { IfCondition = SqExpression.Object("true") };
			// The rule has a condition but neither a name nor a THEN statement. Both errors come
			// back, the name first.
			Assert.Equal(new[] { "The Name field of the rule is mandatory.", "The THEN field of the rule is mandatory." }, Validate(unnamed));
		}
	}
}
