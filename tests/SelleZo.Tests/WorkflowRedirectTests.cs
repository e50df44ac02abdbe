using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Data;
using SelleZo.Sequence.Jobs.Distribution;
using SelleZo.Sequence.Jobs.Distribution.Stations.Workers;
using SelleZo.Sequence.Jobs.WorkflowRedirect;
using SelleZo.Sequence.Jobs.WorkflowRedirect.Data;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The workflow redirect job (068) over the distribution (064). The leader and worker stations
	/// exchange their messages through the engine's notification service; the one a process has
	/// here (SQL Server Service Broker in local-only mode) hands each station's messages back to
	/// that station alone, so the tests make the stations' calls themselves: the leader's
	/// work-batch provider (GetNextAsync, SetPending, SetFinished) and the worker's processor
	/// (ProcessAsync with a WorkBatchProcessContext).
	/// </summary>
	public class WorkflowRedirectTests
	{
		/// <summary>
		/// The redirect leader's component factory as the host builds it; it keeps its work-batch
		/// provider and the host's context for the test instead of starting a leader station.
		/// </summary>
		public sealed class RedirectLeaderProbe : RedirectLeaderJobHostComponentFactory
		{
			public static JobHostContext Context;
			public static IWorkBatchProvider Provider;

			public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
			{
				var loggers = (ILoggerFactory)context.GetService(typeof(ILoggerFactory));
				Context = context;
				Provider = GetWorkBatchProvider(context, config, loggers.CreateLogger("SelleZo.Sequence.Jobs.Leader", new LoggerMetadata()));
				return new JobHostComponent();
			}
		}

		/// <summary>
		/// The jobs' service account, signed in by the engine's authentication service.
		/// </summary>
		public sealed class ServiceAccountProvider : AuthenticationProvider
		{
			public override bool CanCreateToken() { return true; }
			public override AuthenticationToken CreateToken() { return new UsernameAuthenticationToken("jobs", null, false); }
			public override bool CanAuthenticate(AuthenticationToken token) { return token is UsernameAuthenticationToken; }
			public override IUserInfo Authenticate(AuthenticationToken token) { return ServiceAccount(); }

			internal static TestUser ServiceAccount() { return new TestUser { UserId = 3, UserName = "jobs", DisplayName = "Jobs" }; }
		}

		/// <summary>
		/// Runs the job in a domain of its own, whose configuration lists the jobs engine service,
		/// the workflow services, the loggers and the authentication service, the memory stores and
		/// the redirect job's components (the worker's registers its command).
		/// </summary>
		static string[] RunInDomain(CrossAppDomainDelegate job)
		{
			const string start = "{9E5CEE45-8B08-4f48-A766-B7DF2EC844B4}", end = "{BA57F332-C038-49bd-A678-B071BD268206}";
			string activityTypes = start + "=" + typeof(StartEventActivity).AssemblyQualifiedName + ";" + end + "=" + typeof(EndEventActivity).AssemblyQualifiedName + ";"
				+ WaitActivity.TypeId + "=" + typeof(WaitActivity).AssemblyQualifiedName;
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"persistence\" type=\"SelleZo.Sequence.Configuration.WorkflowEnginePersistenceConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"jobs\" type=\"SelleZo.Sequence.Jobs.Configuration.JobsConfigurationSection, SelleZo.Sequence.Jobs\" />"
				+ "</sectionGroup></configSections><sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Logging.TraceSourceLoggerFactory, SelleZo.Sequence.Jobs.Distribution\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AuthenticationService, SelleZo.Sequence\" providers=\"" + typeof(ServiceAccountProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Jobs.Runtime.JobWorkflowEngineService, SelleZo.Sequence.Jobs.Runtime\" />"
				+ "</services><persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"SystemDatabase.MemoryJobHostDataProvider, SystemDatabase\" hosts=\"6f1c2d3e-0a4b-4c5d-9e8f-7a6b5c4d3e2f|ledger-host||\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemoryRedirectDataProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence><jobs hostId=\"6f1c2d3e-0a4b-4c5d-9e8f-7a6b5c4d3e2f\" maxConcurrencyLevel=\"2\"><components>"
				+ "<add type=\"SelleZo.Sequence.Jobs.WorkflowRedirect.RedirectWorkerJobHostComponentFactory, SelleZo.Sequence.Jobs.WorkflowRedirect\" />"
				+ "<add type=\"" + typeof(RedirectLeaderProbe).AssemblyQualifiedName + "\" />"
				+ "</components></jobs></sequence.engine></configuration>");
			var domain = AppDomain.CreateDomain("redirect", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = path });
			try
			{
				domain.DoCallBack(job);
				return (string[])domain.GetData("result");
			}
			finally
			{
				AppDomain.Unload(domain);
				File.Delete(path);
			}
		}

		/// <summary>
		/// Starts an instance of a workflow that waits at its one task, as a signed-in user.
		/// </summary>
		static long StartWaitingInstance(IWorkflowEngine engine)
		{
			using (SecurityManager.Impersonate(new AuthenticatedUser(ServiceAccountProvider.ServiceAccount(), ServiceAccountProvider.ServiceAccount(), null), true))
			{
				var workflow = new Workflow { Name = "Approval" };
				Activity[] steps = { new StartEventActivity { Name = "Start" }, new WaitActivity { Name = "Approve" }, new EndEventActivity { Name = "End" } };
				foreach (Activity step in steps)
					workflow.Activities.Add(step);
				workflow.Links.Add(new Link { SourceActivityId = steps[0].Id, TargetActivityId = steps[1].Id });
				workflow.Links.Add(new Link { SourceActivityId = steps[1].Id, TargetActivityId = steps[2].Id });
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
				return engine.GetServiceWithCheck<IWorkflowExecutionService>().StartWorkflow(workflow.Id).Id;
			}
		}

		/// <summary>
		/// Marks the stored instance for redirection at the given date, as the engine stores an
		/// instance's next redirect.
		/// </summary>
		static void MarkForRedirection(IWorkflowEngine engine, long workflowInstanceId, DateTime nextRedirect)
		{
			var store = engine.GetDataProviderWithCheck<IWorkflowExecutionDataProvider>();
			WorkflowInstanceMetadata instance = store.GetWorkflowInstance(workflowInstanceId);
			instance.NextRedirect = nextRedirect;
			store.UpdateWorkflowInstance(instance);
		}

		/// <summary>
		/// The worker's processor for the job of the given definition, made by the handler the host
		/// resolves for the job's command.
		/// </summary>
		static IWorkBatchProcessor CreateWorkerProcessor(JobDefinition definition, out JobExecutionContext jobContext)
		{
			var job = new Job(RedirectLeaderProbe.Context, new JobMetadata { Id = definition.Id, Definition = definition },
				new JobHistoryManager((IJobHostDataProvider)RedirectLeaderProbe.Context.GetService(typeof(IJobHostDataProvider))));
			jobContext = new JobExecutionContext(job, CancellationToken.None, null);
			var handler = (WorkerStationJobHandler)jobContext.HandlerFactory.GetHandler(jobContext);
			var createProcessor = (Func<JobExecutionContext, ILogger, IWorkBatchProcessor>)typeof(WorkerStationJobHandler)
				.GetField("createWorkBatchProcessor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler);
			return createProcessor(jobContext, ((ILoggerFactory)jobContext.GetService(typeof(ILoggerFactory))).CreateLogger("SelleZo.Sequence.Jobs.Worker", new LoggerMetadata()));
		}

		static string Describe(WorkBatch batch)
		{
			return batch.Timestamp.ToString("o") + " [" + string.Join(",", batch.AddedItems.Keys) + "]";
		}

		/// <summary>
		/// An instance marked for redirection before the leader's provider started (its window
		/// since the stored last redirect) and one marked after it (the next window) go out in two
		/// batches; the worker of the job redirects each, and once both batches are finished the
		/// store's last-redirect date is the second window's start.
		/// </summary>
		static void RedirectTwoWindows()
		{
			var result = new List<string>();
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run();
			try
			{
				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				long early = StartWaitingInstance(engine), late = StartWaitingInstance(engine);
				execution.WorkflowInstanceExecuting += (s, e) => { lock (result) result.Add("executing " + e.WorkflowInstance.Id); };
				MarkForRedirection(engine, early, new DateTime(1970, 1, 2));
				MarkForRedirection(engine, late, DateTime.UtcNow);
				Thread.Sleep(50);

				// The worker's processor, made by the handler the host resolves for the job's command.
				var definition = new JobDefinition { Id = Guid.NewGuid(), Name = "Redirects", Command = new RedirectCommand() };
				IWorkBatchProcessor processor = CreateWorkerProcessor(definition, out JobExecutionContext jobContext);

				IWorkBatchProvider provider = RedirectLeaderProbe.Provider;
				// A call that finds nothing waits for more; the limit makes it hand back an empty batch.
				var limit = new CancellationTokenSource(TimeSpan.FromSeconds(15));
				for (int i = 0; i < 2; i++)
				{
					WorkBatch batch = provider.GetNextAsync(((RedirectCommand)definition.Command).WorkBatchSize, limit.Token).Result;
					provider.SetPending(batch);
					var context = new WorkBatchProcessContext(batch, jobContext, CancellationToken.None);
					processor.ProcessAsync(context).Wait();
					WorkBatchReport report = context.WorkBatchReportBuilder.WorkBatchReport;
					lock (result)
						result.Add("batch " + Describe(batch) + " succeeded [" + string.Join(",", report.SucceededItems.Select(item => item.Key)) + "] failed " + report.FailedItems.Count());
					provider.SetFinished(report);
				}

				var store = engine.GetDataProviderWithCheck<IRedirectDataProvider>();
				var providerId = new Guid("05766FA7-9B56-4644-8DCF-4B47BF52E59F");
				for (int wait = 0; wait < 50 && store.GetLastRedirectAt(providerId) == new DateTime(1970, 1, 1); wait++)
					Thread.Sleep(100);
				result.Add("stored " + providerId.ToString().ToUpperInvariant() + " " + store.GetLastRedirectAt(providerId).ToString("o"));
				result.Add("early " + early + " late " + late);
			}
			finally
			{
				runtime.Shutdown();
			}
			AppDomain.CurrentDomain.SetData("result", result.ToArray());
		}

		[Fact]
		public void TheLeadersProviderHandsDueInstancesToTheWorkerWhichRedirectsThemAndTheStoreKeepsTheFinishedWindow()
		{
			DateTime before = DateTime.UtcNow;
			string[] result = RunInDomain(RedirectTwoWindows);
			DateTime after = DateTime.UtcNow;

			string[] ids = result.Last().Split(' ');
			string early = ids[1], late = ids[3];
			string[] batches = result.Where(r => r.StartsWith("batch ")).ToArray();
			Assert.Equal(2, batches.Length);

			// First the window since the stored date, then the one that began when the provider started.
			Assert.Equal("batch 1970-01-01T00:00:00.0000000 [" + early + "] succeeded [" + early + "] failed 0", batches[0]);
			string[] second = batches[1].Split(' ');
			DateTime windowStart = DateTime.Parse(second[1], null, DateTimeStyles.RoundtripKind);
			Assert.InRange(windowStart, before, after);
			Assert.Equal("[" + late + "] succeeded [" + late + "] failed 0", string.Join(" ", second.Skip(2)));

			// Each instance was run again by its redirect, in its batch's turn.
			Assert.Equal(new[] { "executing " + early, "batch", "executing " + late, "batch" },
				result.Where(r => r.StartsWith("executing") || r.StartsWith("batch")).Select(r => r.StartsWith("batch") ? "batch" : r));

			// The provider's last-redirect date the store keeps is the second window's start.
			Assert.Equal("stored 05766FA7-9B56-4644-8DCF-4B47BF52E59F " + second[1], Assert.Single(result, r => r.StartsWith("stored")));
		}

		/// <summary>
		/// An instance handed out and still pending is marked for redirection again: a later
		/// window selects it, but the provider leaves it out of the batch.
		/// </summary>
		static void SelectAPendingInstanceAgain()
		{
			var result = new List<string>();
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run();
			try
			{
				long id = StartWaitingInstance(engine);
				MarkForRedirection(engine, id, new DateTime(1970, 1, 2));
				var store = engine.GetDataProviderWithCheck<IRedirectDataProvider>();
				result.AddRange(store.SelectWorkflowInstances(1, 0, 20, 0, new DateTime(1970, 1, 1), DateTime.UtcNow).Select(due => "due " + due));
				DateTime firstCall = DateTime.UtcNow;
				IWorkBatchProvider provider = RedirectLeaderProbe.Provider;
				WorkBatch first = provider.GetNextAsync(20, new CancellationTokenSource(TimeSpan.FromSeconds(15)).Token).Result;
				provider.SetPending(first);
				result.Add(Describe(first));

				Thread.Sleep(50);
				MarkForRedirection(engine, id, DateTime.UtcNow);
				Thread.Sleep(50);
				// A cancelled call hands back what it found at once: the window up to the first
				// call, then the one holding the new mark.
				for (int i = 0; i < 2; i++)
					result.Add(Describe(provider.GetNextAsync(20, new CancellationToken(true)).Result));
				result.AddRange(store.SelectWorkflowInstances(1, 0, 20, 0, firstCall, DateTime.UtcNow).Select(due => "due " + due));
				result.Add("id " + id);
			}
			finally
			{
				runtime.Shutdown();
			}
			AppDomain.CurrentDomain.SetData("result", result.ToArray());
		}

		[Fact]
		public void AnInstanceStillPendingIsNotHandedOutAgain()
		{
			string[] result = RunInDomain(SelectAPendingInstanceAgain);
			string id = result.Last().Substring(3);

			// The store holds it due in the first window, and again in the later ones.
			Assert.Equal(new[] { "due " + id, "due " + id }, result.Where(r => r.StartsWith("due")));
			string[] batches = result.Where(r => !r.StartsWith("due") && !r.StartsWith("id ")).ToArray();
			Assert.Equal("1970-01-01T00:00:00.0000000 [" + id + "]", batches[0]);
			Assert.EndsWith(" []", batches[1]);
			Assert.EndsWith(" []", batches[2]);
		}

		/// <summary>
		/// A batch whose token is cancelled before the worker's processor starts it, as when the
		/// station stops as the batch comes: the processor redirects none of it and still disposes.
		/// </summary>
		static void ProcessABatchCancelledBeforeItStarts()
		{
			var result = new List<string>();
			var runtime = new WorkflowRuntime();
			runtime.Run();
			try
			{
				var definition = new JobDefinition { Id = Guid.NewGuid(), Name = "Redirects", Command = new RedirectCommand() };
				IWorkBatchProcessor processor = CreateWorkerProcessor(definition, out JobExecutionContext jobContext);
				var batch = new WorkBatch { Id = Guid.NewGuid(), AddedItems = new WorkBatchItemsCollection { new WorkBatchItem(1L) } };
				var context = new WorkBatchProcessContext(batch, jobContext, new CancellationToken(true));
				processor.ProcessAsync(context).Wait();
				((IDisposable)processor).Dispose();
				WorkBatchReport report = context.WorkBatchReportBuilder.WorkBatchReport;
				result.Add("succeeded " + report.SucceededItems.Count() + " failed " + report.FailedItems.Count());
			}
			finally
			{
				runtime.Shutdown();
			}
			AppDomain.CurrentDomain.SetData("result", result.ToArray());
		}

		[Fact]
		public void ABatchCancelledBeforeItStartsIsNotRedirectedAndTheProcessorStillDisposes()
		{
			Assert.Equal(new[] { "succeeded 0 failed 1" }, RunInDomain(ProcessABatchCancelledBeforeItStarts));
		}
	}
}
