/*
 * Drives the workflow engine's design, definition and execution services against in-memory
 * persistence providers. Each test starts an engine through TestEngines.WithEngine with Run's
 * configuration and signs in as the designer. It stores a workflow built by TestWorkflows.Flow,
 * then acts on it and checks both the returned objects and what the memory providers recorded. The
 * cases are: plain completion, idling on a wait and resuming, runtime tracing, refusal of an
 * unknown workflow, editing through an edit context, abort, and rollback to an activity instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	public class EngineServicesTests
	{
		/// <summary>
		/// The user every test acts as, both as identity and as the authenticated user.
		/// </summary>
		static readonly TestUser Designer = new TestUser { UserId = 7, UserName = "designer", DisplayName = "Designer" };

		/// <summary>
		/// Runs an engine from a configuration that lists the workflow services and, in the
		/// persistence section, the tests' own memory providers, as a host's configuration does.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// Only WaitActivity is added to the required types, since the idle, abort and rollback
			// tests use it.
			return Run(runtime, typeof(WaitActivity));
		}

		/// <summary>
		/// The same, with the given activity types besides start, empty and end.
		/// </summary>
		internal static IWorkflowEngine Run(WorkflowRuntime runtime, params Type[] activities)
		{
			// Start, empty and end activities are always registered; the definition provider gets
			// the combined list in its activityTypes attribute.
			string activityTypes = TestEngines.ActivityTypes(new[] { typeof(StartEventActivity), typeof(EmptyActivity), typeof(EndEventActivity) }.Concat(activities).ToArray());

			// Four services and three memory providers: definitions, execution records and system
			// data sources.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "</sequence.engine>");
		}

		internal static SecurityContext SignIn()
		{
			// Tests wrap the returned context in using, so the sign-in is disposed at the end of
			// their block.
			return SecurityManager.Impersonate(new AuthenticatedUser(Designer, Designer, null), true);
		}

		/// <summary>
		/// Handlers append in the order the events fire. The returned list keeps filling as
		/// execution goes on, so later assertions see events from later calls too.
		/// </summary>
		static List<string> RecordEvents(IWorkflowExecutionService execution)
		{
			var events = new List<string>();
			execution.WorkflowInstanceExecuting += (s, e) => events.Add("Executing");
			execution.WorkflowInstanceIdled += (s, e) => events.Add("Idled");
			execution.WorkflowInstanceCompleting += (s, e) => events.Add("Completing");
			execution.WorkflowInstanceCompleted += (s, e) => events.Add("Completed " + e.WorkflowInstance.Status);
			return events;
		}

		[Fact]
		public void SavedWorkflowRunsToItsEndThroughTheExecutionService()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					var step = new EmptyActivity { Name = "Step" };
					Workflow workflow = TestWorkflows.Flow("Two steps", step);
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

					Assert.Equal(new[] { "Two steps" }, MemoryDefinitionDataProvider.StoredNames("Workflows"));
					Assert.Equal(new[] { "Start", "Step", "End" }, MemoryDefinitionDataProvider.StoredNames("Activities"));

					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
					List<string> events = RecordEvents(execution);

					// StartWorkflow runs to the end before returning: a flow with no waiting
					// activity completes without an Idled event.
					WorkflowInstance instance = execution.StartWorkflow(workflow.Id);

					Assert.Equal(WorkflowInstanceStatus.Completed, instance.Status);
					Assert.Equal(new[] { "Executing", "Completing", "Completed Completed" }, events);
					Assert.Equal(WorkflowInstanceStatus.Completed, MemoryExecutionDataProvider.StoredStatus(instance.Id));
					Assert.Equal(new[] { "Start", "Step", "End" },
						MemoryExecutionDataProvider.StoredActivityInstances(instance.Id).Select(a => instance.Workflow.GetActivity(a.Key).Name));
					Assert.All(MemoryExecutionDataProvider.StoredActivityInstances(instance.Id), a => Assert.Equal(ActivityInstanceStatus.Completed, a.Value));
				}
			});
		}

		[Fact]
		public void InstanceIdlesOnAWaitingActivityAndResumesToCompletion()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					Workflow workflow = TestWorkflows.Flow("Wait", new WaitActivity { Name = "Wait" });
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
					List<string> events = RecordEvents(execution);

					// The wait activity stops the run, so the instance is stored Idle with Start
					// completed and Wait pending.
					long id = execution.StartWorkflow(workflow.Id).Id;

					Assert.Equal(new[] { "Executing", "Idled" }, events);
					Assert.Equal(WorkflowInstanceStatus.Idle, MemoryExecutionDataProvider.StoredStatus(id));
					Assert.Equal(new[] { ActivityInstanceStatus.Completed, ActivityInstanceStatus.Pending },
						MemoryExecutionDataProvider.StoredActivityInstances(id).Select(a => a.Value).ToArray());

					// The stored instance is opened again and its waiting activity run with input.
					WorkflowInstance instance = execution.GetWorkflowInstance(id);
					ActivityInstance waiting = instance.ActivityInstances.Single(a => a.Activity is WaitActivity);
					Assert.Equal(ActivityInstanceStatus.Pending, waiting.Status);
					// Running the pending activity with input "done" lets the flow carry on
					// through End, so three activity instances end up completed.
					execution.ExecuteActivity(ActivityExecutionContext.Create(waiting, "done"), true);

					Assert.Equal(new[] { "Executing", "Idled", "Executing", "Completing", "Completed Completed" }, events);
					Assert.Equal(WorkflowInstanceStatus.Completed, MemoryExecutionDataProvider.StoredStatus(id));
					Assert.Equal(3, MemoryExecutionDataProvider.StoredActivityInstances(id).Count(a => a.Value == ActivityInstanceStatus.Completed));
				}
			});
		}

		[Fact]
		public void RunWithTheRuntimeTraceOnWritesItsStartsAndEnds()
		{
			// The engine's runtime trace; its level and listeners are changed here and restored in
			// finally so other tests run untouched.
			var trace = SelleZo.Sequence.Diagnostics.DiagnosticUtility.Runtime;
			var written = new StringWriter();
			var listener = new TextWriterTraceListener(written);
			// Kept so that finally can restore it.
			SourceLevels level = trace.TraceSource.Switch.Level;
			trace.TraceSource.Listeners.Add(listener);
			// As a configured switch does: the source and the engine's trace both read the level.
			trace.TraceSource.Switch.Level = trace.Level = SourceLevels.All;
			try
			{
				TestEngines.WithEngine(Run, engine =>
				{
					using (SignIn())
					{
						Workflow workflow = TestWorkflows.Flow("Traced", new EmptyActivity { Name = "Step" });
						engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
						WorkflowInstance instance = engine.GetServiceWithCheck<IWorkflowExecutionService>().StartWorkflow(workflow.Id);

						Assert.Equal(WorkflowInstanceStatus.Completed, instance.Status);
						// The text writer listener may buffer, so it is flushed before its output
						// is read.
						listener.Flush();
						Assert.Contains("Starting execution of workflow 'Traced' instance '" + instance.Id + "'", written.ToString());
						Assert.Contains("of activity 'Step'", written.ToString());
					}
				});
			}
			finally
			{
				trace.TraceSource.Switch.Level = trace.Level = level;
				trace.TraceSource.Listeners.Remove(listener);
			}
		}

		[Fact]
		public void StartOfAWorkflowTheDefinitionsLackIsRefused()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					Guid unknown = Guid.NewGuid();
					// An unknown workflow id fails with ArgumentException before anything reaches
					// the execution provider.
					var ex = Assert.Throws<ArgumentException>(() => engine.GetServiceWithCheck<IWorkflowExecutionService>().StartWorkflow(unknown));
					Assert.StartsWith("Version '" + unknown + "' of workflow", ex.Message);
					Assert.Empty(MemoryExecutionDataProvider.Writes);
				}
			});
		}
			/// <summary>
			/// Stored workflows are read-only; changes go to a copy from the edit context and reach
			/// storage on SubmitChanges.
			/// </summary>
			[Fact]
		public void EditContextSavesAChangedCopyAndTheDefinitionsFollow()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					var design = engine.GetServiceWithCheck<IWorkflowDesignService>();
					Workflow workflow = TestWorkflows.Flow("Draft", new EmptyActivity { Name = "Step" });
					design.AddWorkflow(workflow);
					Workflow stored = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
					Assert.True(stored.IsReadOnly);

					using (WorkflowEditContext context = design.RequestEditContext(stored))
					{
						var copy = (Workflow)context.RootWorkflowElement;
						Assert.NotSame(stored, copy);
						copy.Name = "Final";
						copy.GetActivityByName("Step").Name = "Review";
						Assert.Equal("Draft", stored.Name);

						context.SubmitChanges();
					}

					Workflow reloaded = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
					Assert.Equal("Final", reloaded.Name);
					Assert.Equal(new[] { "Start", "Review", "End" }, reloaded.Activities.Select(a => a.Name));
					Assert.Equal(new[] { "Final" }, MemoryDefinitionDataProvider.StoredNames("Workflows"));
				}
			});
		}

		[Fact]
		public void AbortedInstanceIsStoredAsAbortedAndRefusesToResume()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					Workflow workflow = TestWorkflows.Flow("Wait", new WaitActivity { Name = "Wait" });
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
					var aborted = new List<long>();
					execution.WorkflowInstanceAborted += (s, e) => aborted.Add(e.WorkflowInstance.Id);

					WorkflowInstance instance = execution.StartWorkflow(workflow.Id);
					ActivityInstance waiting = instance.ActivityInstances.Single(a => a.Activity is WaitActivity);

					// Cancelled false means the abort went through; the Aborted event fires once,
					// for this instance.
					Assert.False(execution.AbortWorkflowInstance(instance.Id).Cancelled);

					Assert.Equal(new[] { instance.Id }, aborted);
					Assert.Equal(WorkflowInstanceStatus.Aborted, MemoryExecutionDataProvider.StoredStatus(instance.Id));
					// An aborted instance refuses to run its pending activity.
					Assert.Throws<InvalidOperationException>(() => execution.ExecuteActivity(ActivityExecutionContext.Create(waiting, "done"), true));
				}
			});
		}

		[Fact]
		public void RollbackToAnActivityInstanceDropsTheInstancesAfterIt()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					Workflow workflow = TestWorkflows.Flow("Two waits", new WaitActivity { Name = "First" }, new WaitActivity { Name = "Second" });
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();

					long id = execution.StartWorkflow(workflow.Id).Id;
					ActivityInstance first = execution.GetWorkflowInstance(id).ActivityInstances.Single(a => a.Activity.Name == "First");
					execution.ExecuteActivity(ActivityExecutionContext.Create(first, "done"), true);
					// Start and First completed, and Second is now pending: three stored
					// instances.
					Assert.Equal(3, MemoryExecutionDataProvider.StoredActivityInstances(id).Count);

					// Rolling back to First drops every activity instance after it, here Second,
					// and leaves the instance idle at First.
					Assert.False(execution.RollbackToActivityInstance(first.Id).Cancelled);

					Assert.Equal(new[] { "Start", "First" },
						MemoryExecutionDataProvider.StoredActivityInstances(id).Select(a => workflow.Activities[a.Key].Name));
					Assert.Equal(WorkflowInstanceStatus.Idle, MemoryExecutionDataProvider.StoredStatus(id));
				}
			});
		}
	}
}
