using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Data;
using SelleZo.Sequence.Runtime;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	public class JobsEngineTests
	{
		/// <summary>
		/// The test's job: it names a ledger; the handler closes it, or fails when it is locked.
		/// </summary>
		[DataContract]
		[JobHandler(typeof(CloseLedgerHandler))]
		public sealed class CloseLedgerCommand : Command
		{
			[DataMember]
			public string Ledger { get; set; }
		}

		public sealed class CloseLedgerHandler : IJobHandler
		{
			public static readonly List<string> Closed = new List<string>();

			public Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
			{
				// A slow ledger holds its scheduler slot while it closes.
				if (((CloseLedgerCommand)executionContext.Command).Ledger == "slow")
					Thread.Sleep(4000);
				return Task.Run(() =>
				{
					var command = (CloseLedgerCommand)executionContext.Command;
					if (command.Ledger == "locked")
						throw new InvalidOperationException("The ledger is locked.");
					lock (Closed)
						Closed.Add(command.Ledger + "@" + DateTime.Now.ToString("o"));
				});
			}
		}

		/// <summary>
		/// Registers the test's command with the host, as the built-in commands' component does.
		/// </summary>
		public sealed class LedgerCommandsComponentFactory : JobHostComponentFactory
		{
			public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
			{
				context.HandlerFactories.RegisterCommand(typeof(CloseLedgerCommand));
				return base.CreateComponent(context, config);
			}
		}

		/// <summary>
		/// Notes the name of each job that the host's manager reports as activated.
		/// </summary>
		public sealed class ActivationsComponentFactory : JobHostComponentFactory
		{
			internal static readonly List<string> Activated = new List<string>();

			public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
			{
				context.Manager.JobActivated += (sender, e) => { lock (Activated) Activated.Add(e.Job.Name); };
				return base.CreateComponent(context, config);
			}
		}

		[DataContract(Name = "Settings", Namespace = "http://schemas.vendor.example/sequence/jobs/2014/12")]
		sealed class Settings
		{
			[DataMember] public JobInstanceStartMode InstanceStartMode { get; set; }
			[DataMember] public bool Enabled { get; set; }
			[DataMember] public TimeSpan ExecutionTimeLimit { get; set; }
			[DataMember] public DateTime CreatedAt { get; set; }
			[DataMember] public bool IsHidden { get; set; }
			[DataMember] public JobThreadMode ThreadMode { get; set; }
			[DataMember] public JobPriority Priority { get; set; }
		}

		/// <summary>
		/// The runs the system database's stand-in holds: "started job history-id run-time" for each, and
		/// "completed job history-id result error has-duration" for each that completed.
		/// </summary>
		internal static List<string> StoredRuns()
		{
			var runs = new List<string>();
			lock (MemoryJobHostDataProvider.History)
				foreach (MemoryJobHostDataProvider.HistoryRow row in MemoryJobHostDataProvider.History)
				{
					runs.Add("started " + row.JobId + " " + row.Id + " " + row.RunTime.Value.ToString("o"));
					if (row.Completed)
						runs.Add("completed " + row.JobId + " " + row.Id + " " + row.Result + " " + row.Error + " " + (row.Duration != null));
				}
			return runs;
		}

		static string Serialize<T>(object value, params Type[] knownTypes)
		{
			var serializer = new DataContractSerializer(typeof(T), knownTypes);
			using (var stream = new MemoryStream())
			{
				serializer.WriteObject(stream, value);
				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>
		/// A stored job row: enabled, run once at the given time on this host; its command closes the ledger, or is the one given.
		/// </summary>
		internal static JobData Row(Guid id, string ledger, DateTime runAt, Command command = null)
		{
			command = command ?? new CloseLedgerCommand { Ledger = ledger };
			return new JobData
			{
				Id = id,
				Name = "Close " + ledger,
				HostName = "ledger-host",
				HostGroupName = "Default",
				SettingsXml = Serialize<Settings>(new Settings { Enabled = true, ExecutionTimeLimit = TimeSpan.FromMinutes(1) }),
				CommandXml = Serialize<Command>(command, command.GetType()),
				TriggerXml = Serialize<Trigger>(new TimeTrigger { StartBoundary = runAt }, typeof(TimeTrigger)),
			};
		}

		/// <summary>
		/// The jobs section is read from the process configuration, so the engine runs in a domain
		/// of its own with a configuration file that lists the jobs engine service, the test's
		/// provider and the host's components.
		/// </summary>
		static string[] RunInDomain(CrossAppDomainDelegate job, string components = "")
		{
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"jobs\" type=\"SelleZo.Sequence.Jobs.Configuration.JobsConfigurationSection, SelleZo.Sequence.Jobs\" />",
				"<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Jobs.Runtime.JobWorkflowEngineService, SelleZo.Sequence.Jobs.Runtime\" /></services>"
				+ "<persistence><database connectionString=\"none\" /><providers><add type=\"SystemDatabase.MemoryJobHostDataProvider, SystemDatabase\" hosts=\"6f1c2d3e-0a4b-4c5d-9e8f-7a6b5c4d3e2f|ledger-host||\" /></providers></persistence>"
				+ "<jobs hostId=\"6f1c2d3e-0a4b-4c5d-9e8f-7a6b5c4d3e2f\" maxConcurrencyLevel=\"2\"><components>"
				+ "<add type=\"" + typeof(LedgerCommandsComponentFactory).AssemblyQualifiedName + "\" />" + components
				+ "</components></jobs>"
				+ "</sequence.engine>");
			return TestEngines.RunInDomain<string[]>("jobs", path, job);
		}

		/// <summary>
		/// Starts the engine with the stored jobs, waits until the history has the wanted number
		/// of completed rows, and hands back the history and the closed ledgers.
		/// </summary>
		static void RunJobs(IEnumerable<JobData> rows, int completions)
		{
			MemoryJobHostDataProvider.Jobs.AddRange(rows);
			var runtime = new WorkflowRuntime();
			runtime.Run();
			try
			{
				DateTime until = DateTime.Now.AddSeconds(20);
				while (DateTime.Now < until)
				{
					lock (MemoryJobHostDataProvider.History)
						if (MemoryJobHostDataProvider.History.Count(r => r.Completed) >= completions)
							break;
					Thread.Sleep(100);
				}
			}
			finally
			{
				runtime.Shutdown();
			}
			AppDomain.CurrentDomain.SetData("result", StoredRuns().Concat(CloseLedgerHandler.Closed.Select(c => "closed " + c)).ToArray());
		}

		static readonly Guid MarchJob = new Guid("0b9f3c1e-7d2a-4e5b-8c6d-1a2b3c4d5e6f");
		static readonly Guid LockedJob = new Guid("1c8e2d0f-6e3b-4f4a-9b5c-2b3c4d5e6f70");

		static void RunTheMarchLedgerJob()
		{
			DateTime runAt = DateTime.Now.AddSeconds(2);
			RunJobs(new[] { Row(MarchJob, "march", runAt) }, 1);
		}

		[Fact]
		public void AScheduledJobRunsThroughTheJobManagerAtItsTimeAndItsRunIsRecorded()
		{
			DateTime before = DateTime.Now;
			string[] result = RunInDomain(RunTheMarchLedgerJob);
			DateTime runAt = before.AddSeconds(2);

			// One run, started by the schedule (not at once when the host opened) and closed
			// under the history id that the store gave the start (its first row).
			string started = Assert.Single(result, r => r.StartsWith("started"));
			string[] startedParts = started.Split(' ');
			Assert.Equal(MarchJob.ToString(), startedParts[1]);
			Assert.Equal("1", startedParts[2]);
			DateTime startedAt = DateTime.Parse(startedParts[3], null, System.Globalization.DateTimeStyles.RoundtripKind);
			Assert.InRange(startedAt, runAt.AddMilliseconds(-300), runAt.AddSeconds(5));

			Assert.Equal("completed " + MarchJob + " 1 Succeeded  True", Assert.Single(result, r => r.StartsWith("completed")));
			Assert.StartsWith("closed march@", Assert.Single(result, r => r.StartsWith("closed")));
		}

		static void RunTheLockedLedgerJob()
		{
			RunJobs(new[] { Row(LockedJob, "locked", DateTime.Now.AddSeconds(1)) }, 1);
		}

		[Fact]
		public void AJobWhoseHandlerFailsIsRecordedAsFaultedWithItsError()
		{
			string[] result = RunInDomain(RunTheLockedLedgerJob);

			Assert.Single(result, r => r.StartsWith("started " + LockedJob + " 1 "));
			Assert.Equal("completed " + LockedJob + " 1 Faulted The ledger is locked. True", Assert.Single(result, r => r.StartsWith("completed")));
			Assert.DoesNotContain(result, r => r.StartsWith("closed"));
		}

		static void OpenTheHostWithTheMarchLedgerJob()
		{
			MemoryJobHostDataProvider.Jobs.Add(Row(MarchJob, "march", DateTime.Now.AddDays(1)));
			var runtime = new WorkflowRuntime();
			runtime.Run();
			runtime.Shutdown();
			AppDomain.CurrentDomain.SetData("result", ActivationsComponentFactory.Activated.ToArray());
		}

		[Fact]
		public void TheHostsManagerReportsTheJobItActivatesOnOpen()
		{
			Assert.Equal(new[] { "Close march" }, RunInDomain(OpenTheHostWithTheMarchLedgerJob, "<add type=\"" + typeof(ActivationsComponentFactory).AssemblyQualifiedName + "\" />"));
		}

		[Fact]
		public void CalendarTriggersRunOnTheDaysTheySelectAndRepetitionsStopAtTheirDuration()
		{
			// Mondays and Wednesdays at 09:00: from a Tuesday to the Wednesday, then to the Monday.
			ITriggerStrategy weekly = TriggerStrategyFactory.Create(new WeeklyTrigger { DaysOfWeek = DaysOfWeek.Monday | DaysOfWeek.Wednesday, StartTime = TimeSpan.FromHours(9) });
			Assert.Equal(new DateTime(2026, 3, 4, 9, 0, 0), weekly.GetNextRunTime(new DateTime(2026, 3, 3, 10, 0, 0)));
			Assert.Equal(new DateTime(2026, 3, 9, 9, 0, 0), weekly.GetNextRunTime(new DateTime(2026, 3, 4, 9, 0, 0)));

			// The last day of February is found in the next leap year.
			ITriggerStrategy monthly = TriggerStrategyFactory.Create(new MonthlyTrigger { DaysOfMonth = DaysOfMonth.Last, MonthsOfYear = MonthsOfYear.February, StartTime = TimeSpan.FromHours(18) });
			Assert.Equal(new DateTime(2027, 2, 28, 18, 0, 0), monthly.GetNextRunTime(new DateTime(2026, 3, 1)));
			Assert.Equal(new DateTime(2028, 2, 29, 18, 0, 0), monthly.GetNextRunTime(new DateTime(2027, 3, 1)));

			// A start trigger repeated every 10 minutes for 30 minutes runs four times.
			ITriggerStrategy repeated = TriggerStrategyFactory.Create(new StartTrigger { Repetition = new RepetitionPattern { Interval = TimeSpan.FromMinutes(10), Duration = TimeSpan.FromMinutes(30) } });
			DateTime first = repeated.GetFirstRunTime();
			Assert.Equal(first.AddMinutes(10), repeated.GetNextRunTime(first));
			Assert.Equal(first.AddMinutes(20), repeated.GetNextRunTime(first.AddMinutes(10)));
			Assert.Equal(first.AddMinutes(30), repeated.GetNextRunTime(first.AddMinutes(20)));
			Assert.Equal(DateTime.MinValue, repeated.GetNextRunTime(first.AddMinutes(30)));
		}

		static readonly Guid QueuedJob = new Guid("2d7f1e0a-5f4c-4a3b-8a6d-3c4d5e6f7081");

		static void RunAJobWhoseTimeLimitElapsesWhileQueued()
		{
			// Two slow runs take both of the host's slots; the third times out while it waits.
			JobData queued = Row(QueuedJob, "march", DateTime.Now.AddSeconds(2));
			queued.SettingsXml = Serialize<Settings>(new Settings { Enabled = true, ExecutionTimeLimit = TimeSpan.FromSeconds(1) });
			RunJobs(new[] { Row(MarchJob, "slow", DateTime.Now.AddSeconds(1)), Row(LockedJob, "slow", DateTime.Now.AddSeconds(1)), queued }, 3);
		}

		[Fact]
		public void ARunWhoseTimeLimitElapsesWhileQueuedIsRecordedAsCanceled()
		{
			string[] result = RunInDomain(RunAJobWhoseTimeLimitElapsesWhileQueued);

			string completed = Assert.Single(result, r => r.StartsWith("completed " + QueuedJob));
			Assert.EndsWith(" Canceled  True", completed);
			Assert.DoesNotContain(result, r => r.StartsWith("closed march"));
		}

		public sealed class ManagerComponentFactory : JobHostComponentFactory
		{
			internal static JobManager Manager;

			public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
			{
				Manager = context.Manager;
				return base.CreateComponent(context, config);
			}
		}

		static void PollTheStoreWhileAnUnchangedJobRuns()
		{
			JobData row = Row(MarchJob, "slow", DateTime.Now.AddSeconds(1));
			row.UpdatedAt = DateTime.Now;
			MemoryJobHostDataProvider.Jobs.Add(row);
			var runtime = new WorkflowRuntime();
			runtime.Run();
			try
			{
				Job job = ManagerComponentFactory.Manager.GetJob(MarchJob);
				SpinWait.SpinUntil(() => job.State == JobState.Running, 5000);
				typeof(JobManager).GetMethod("OnJobChangeListenerTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(ManagerComponentFactory.Manager, new object[] { null });
				AppDomain.CurrentDomain.SetData("result", new[] { job.State.ToString() });
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void APollOfTheStoreLeavesARunningJobWhoseRowIsUnchangedRunning()
		{
			Assert.Equal(new[] { "Running" }, RunInDomain(PollTheStoreWhileAnUnchangedJobRuns, "<add type=\"" + typeof(ManagerComponentFactory).AssemblyQualifiedName + "\" />"));
		}

		static readonly Guid RestartedJob = new Guid("3e6a0f1b-4c5d-4e6f-9a7b-4d5e6f708192");

		static void RestartAQueuedJobWhileItsStoppedRunIsStillClosing()
		{
			JobData row = Row(RestartedJob, "slow", DateTime.Now.AddDays(1));
			row.SettingsXml = Serialize<Settings>(new Settings { Enabled = true, InstanceStartMode = JobInstanceStartMode.Queue, ExecutionTimeLimit = TimeSpan.FromMinutes(1) });
			MemoryJobHostDataProvider.Jobs.Add(row);
			var runtime = new WorkflowRuntime();
			runtime.Run();
			try
			{
				// A run is stopped halfway through its four seconds, and a new one started with a
				// third queued behind it while the stopped one still closes its ledger.
				Job job = ManagerComponentFactory.Manager.GetJob(RestartedJob);
				job.Start(JobStartReason.Manual);
				Thread.Sleep(2000);
				job.Stop();
				job.Start(JobStartReason.Manual);
				job.Start(JobStartReason.Manual);
				SpinWait.SpinUntil(() => { lock (CloseLedgerHandler.Closed) return CloseLedgerHandler.Closed.Count >= 3; }, 20000);
			}
			finally
			{
				runtime.Shutdown();
			}
			lock (CloseLedgerHandler.Closed)
				AppDomain.CurrentDomain.SetData("result", CloseLedgerHandler.Closed.ToArray());
		}

		[Fact]
		public void AQueuedRunStartsOnlyWhenTheRunAheadOfItEndsNotWhenAStoppedOneDoes()
		{
			string[] closed = RunInDomain(RestartAQueuedJobWhileItsStoppedRunIsStillClosing, "<add type=\"" + typeof(ManagerComponentFactory).AssemblyQualifiedName + "\" />");

			Assert.Equal(3, closed.Length);
			DateTime[] at = closed.Select(c => DateTime.Parse(c.Substring(c.IndexOf('@') + 1), null, System.Globalization.DateTimeStyles.RoundtripKind)).OrderBy(t => t).ToArray();
			// The queued run takes its four seconds after the run ahead of it closed, not two
			// seconds after, as it would starting when the stopped run closed.
			Assert.True(at[2] - at[1] >= TimeSpan.FromSeconds(3), string.Join(", ", closed));
		}
	}
}
