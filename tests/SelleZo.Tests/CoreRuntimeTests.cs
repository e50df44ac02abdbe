/*
 * Drives the workflow runtime and engine through start, stop and disposal, covering Run and
 * Shutdown, configured services and the order of their lifetime calls, and busy-count handling in
 * a timed Stop. Further tests cover repeated Start, the active workflow of a space, and converting
 * a user's local time to engine time. RecordingService logs each lifetime call into a static list.
 * SetupFromFile's configuration makes the engine load that service.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	public class CoreRuntimeTests
	{
		/// <summary>
		/// Records the calls the engine makes on a configured service.
		/// </summary>
		public sealed class RecordingService : WorkflowEngineService
		{
			/// <summary>
			/// Static so the engine-created instance and the test share it; it persists across
			/// tests, so the test clears it first.
			/// </summary>
			public static readonly List<string> Calls = new List<string>();

			protected internal override void Initialize(NameValueCollection config) { Calls.Add("Initialize:" + config["mode"]); }
			/// <summary>
			/// Records IsStarted at the moment of the call, showing OnStarted comes after the
			/// engine has started.
			/// </summary>
			protected internal override void OnStarted() { Calls.Add("Started:" + Engine.IsStarted); }
			protected internal override void OnStopping() { Calls.Add("Stopping"); }
			protected internal override void OnStopped() { Calls.Add("Stopped"); }
			protected override void Dispose(bool disposing) { Calls.Add("Dispose"); }
		}

		static WorkflowEngineSetup SetupFromFile(string engineSection)
		{
			// The setup's constructor is internal to the runtime; Run(Type) builds one without a file.
			return TestEngines.Setup(TestEngines.WriteConfiguration(TestEngines.ServicesSection, "<sequence.engine>" + engineSection + "</sequence.engine>"));
		}

		[Fact]
		public void RunStartsTheEngineAndShutdownDisposesIt()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run();
			bool disposed = false;
			((IWorkflowEngineLifeTimeManager)engine).Disposed += (s, e) => disposed = true;

			Assert.True(engine.IsStarted);
			Assert.Same(engine, WorkflowRuntime.Engine);
			Assert.Same(engine, engine.GetService<IWorkflowEngineLifeTimeManager>());

			// Shutdown stops and disposes the engine, raising Disposed, and clears the runtime's
			// Host.
			runtime.Shutdown();

			Assert.False(engine.IsStarted);
			Assert.True(disposed);
			Assert.Null(runtime.Host);
		}

		[Fact]
		public void EngineLoadsConfiguredServicesAndDrivesTheirLifetime()
		{
			RecordingService.Calls.Clear();
			var runtime = new WorkflowRuntime();
			// The add element names the service type, and its mode attribute reaches Initialize
			// through the config collection.
			IWorkflowEngine engine = runtime.Run(SetupFromFile("<services><add type=\"" + typeof(RecordingService).AssemblyQualifiedName + "\" mode=\"test\" /></services>"));

			Assert.IsType<RecordingService>(engine.GetService<WorkflowEngineService>());
			Assert.Same(engine.GetService<RecordingService>(), engine.GetServiceWithCheck<RecordingService>());

			runtime.Shutdown();

			// The engine calls Initialize and then OnStarted, and on shutdown calls OnStopping,
			// OnStopped and Dispose, in that order.
			Assert.Equal(new[] { "Initialize:test", "Started:True", "Stopping", "Stopped", "Dispose" }, RecordingService.Calls);
		}

		[Fact]
		public void GetServiceWithCheckThrowsForAServiceTheEngineLacks()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run();
			try
			{
				// The engine from Run() has no definition service, so the checked lookup throws;
				// the finally block shuts the runtime down either way.
				Assert.Throws<InvalidOperationException>(() => engine.GetServiceWithCheck<IWorkflowDefinitionService>());
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void StopWithTimeoutLeavesABusyEngineRunning()
		{
			var engine = new WorkflowEngine();
			engine.Start();
			// A busy count above zero makes Stop wait; after 50 ms it gives up and the engine
			// stays started.
			engine.IncrementBusyCount();

			engine.Stop(TimeSpan.FromMilliseconds(50));
			Assert.True(engine.IsStarted);

			engine.DecrementBusyCount();
			// With the count back at zero, Stop completes and the state becomes Stopped.
			engine.Stop(TimeSpan.FromSeconds(1));
			Assert.False(engine.IsStarted);
			Assert.Equal(WorkflowEngineLifetimeState.Stopped, engine.State);
			engine.Dispose();
		}

		[Fact]
		public void StartingAStartedEngineThrows()
		{
			var engine = new WorkflowEngine();
			engine.Start();

			// Start on a started engine throws, and so does Stop once the engine is disposed.
			Assert.Throws<InvalidOperationException>(() => engine.Start());
			engine.Dispose();
			Assert.Throws<InvalidOperationException>(() => engine.Stop());
		}

		[Fact]
		public void FirstWorkflowOfASpaceIsActiveUntilAnotherIsSetActive()
		{
			var space = new SelleZo.Sequence.WorkflowSpace();
			var first = new SelleZo.Sequence.Workflow();
			var second = new SelleZo.Sequence.Workflow();
			space.Workflows.Add(first);
			space.Workflows.Add(second);

			// The first workflow added is active until SetAsActiveWorkflow picks another, and
			// adding also sets each workflow's Space.
			Assert.Same(first, space.ActiveWorkflow);
			Assert.Same(space, second.Space);

			space.SetAsActiveWorkflow(second);
			Assert.Same(second, space.ActiveWorkflow);
		}

		[Fact]
		public void ALocalTimeOfAUserInAnotherZoneIsAlreadyEngineTime()
		{
			// The engine zone is the machine's; the user's zone is two hours ahead of it.
			var offset = TimeZoneInfo.Local.BaseUtcOffset + TimeSpan.FromHours(2);
			var user = new TestUser { UserId = 7, UserName = "ann", TimeZone = TimeZoneInfo.CreateCustomTimeZone("Ahead", offset, "Ahead", "Ahead") };
			var localTime = new DateTime(2026, 3, 10, 10, 0, 0, DateTimeKind.Local);

			// A DateTime of Local kind comes back unchanged, even though the user's zone is two
			// hours ahead; the engine argument is null here.
			Assert.Equal(localTime, WorkflowEngineExtensions.UserTimeToEngineTime(null, new SelleZo.Sequence.Security.AuthenticatedUser(user, user, null), localTime));
		}
	}
}
