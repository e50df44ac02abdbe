using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.BuiltInCommands;
using JobHostConfiguration = SelleZo.Sequence.Jobs.Design.JobHostConfiguration;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Jobs.Management;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The studio's site over the jobs designer's service, with <see cref="ManagedJobHosts"/> in place of the hosts the
	/// designer reads from the SQL Server system database: the jobs host "ledger-host" at a free port of 127.0.0.1.
	/// </summary>
	public sealed class JobsManagementSite : StudioTestSite<StudioServicesProbe>
	{
		public readonly string ManagementServiceUri;

		public JobsManagementSite()
			: base("<add type=\"" + typeof(ManagedJobHosts).AssemblyQualifiedName + "\" />",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(SelleZo.Sequence.Activities.StartEventActivity), typeof(SelleZo.Sequence.Activities.EndEventActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			ManagementServiceUri = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/jobs/management";
			listener.Stop();
			Probe.AimJobHosts(ManagementServiceUri);
		}
	}

	/// <summary>
	/// The job hosts of the studio's store: "ledger-host" with its secret key, and "foreign-host" at the same address with
	/// another key. The clients to them are the jobs designer's (<see cref="DesigntimeJobsHostManagementService"/>), made
	/// from the host's row on the site's configuration; the job definitions are the designer's own.
	/// </summary>
	public sealed class ManagedJobHosts : WorkflowEngineService, IJobHostAdministrationService, IDesigntimeJobHostManagementService
	{
		internal const string LedgerHostId = "6f1c2d3e-0a4b-4c5d-9e8f-7a6b5c4d3e2f", ForeignHostId = "7a2d3e4f-1b5c-4d6e-8f90-8b7c6d5e4f30";
		internal static string Uri;

		DesigntimeJobsHostManagementService Designer { get { return Engine.GetServiceWithCheck<DesigntimeJobsHostManagementService>(); } }

		public IEnumerable<JobHostConfiguration> GetJobHosts()
		{
			return new[]
			{
				new JobHostConfiguration { Id = LedgerHostId, ServiceName = "ledger-host", ManagementServiceUri = Uri, SecretKey = JobsManagementServiceTests.Key },
				new JobHostConfiguration { Id = ForeignHostId, ServiceName = "foreign-host", ManagementServiceUri = Uri, SecretKey = Convert.ToBase64String(new byte[16]) },
			};
		}
		public IEnumerable<JobHostConfiguration> GetJobHostsWithCommandType(Type type) { return GetJobHosts(); }
		public void StartJobHost(string jobHostId) { }
		public void StopJobHost(string jobHostId) { }

		public JobManagementServiceClient CreateJobManagementService(string jobHostId)
		{
			return (JobManagementServiceClient)typeof(DesigntimeJobsHostManagementService).GetMethod("CreateJobManagementServiceClient", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Designer, new object[] { GetJobHosts().Single(h => h.Id == jobHostId) });
		}
		public JobManagementServiceClient CreateJobManagementServiceByName(string jobHostName) { return CreateJobManagementService(GetJobHosts().Single(h => h.ServiceName == jobHostName).Id); }

		IDesigntimeJobHostManagementService Designtime { get { return Designer; } }
		public SelleZo.Sequence.Jobs.Design.JobHostContext Host { get { return Designtime.Host; } }
		public T GetComponent<T>() where T : SelleZo.Sequence.Jobs.Design.JobHostComponent { return Designtime.GetComponent<T>(); }
		public void EnableJob(Guid jobId) { Designtime.EnableJob(jobId); }
		public void DisableJob(Guid jobId) { Designtime.DisableJob(jobId); }
		public void AddJobDefinition(JobDefinition jobDefinition) { Designtime.AddJobDefinition(jobDefinition); }
		public void DeleteJobDefinition(Guid jobId) { Designtime.DeleteJobDefinition(jobId); }
		public JobDefinition GetJobDefinition(Guid jobId) { return Designtime.GetJobDefinition(jobId); }
		public JobDefinition GetJobDefinition(string name) { return Designtime.GetJobDefinition(name); }
		public IList<JobDefinition> GetJobDefinitions() { return Designtime.GetJobDefinitions(); }
		public IList<JobDefinition> GetJobDefinitions(string jobHostName) { return Designtime.GetJobDefinitions(jobHostName); }
		public void UpdateJobDefinition(JobDefinition jobDefinition) { Designtime.UpdateJobDefinition(jobDefinition); }
	}

	public sealed partial class StudioServicesProbe
	{
		public void AimJobHosts(string uri)
		{
			ManagedJobHosts.Uri = uri;
		}

		/// <summary>Stores the host's job under the given id through the jobs designer's service, as its wizard does.</summary>
		public void AddJob(Guid id, string name, string hostName)
		{
			As(engine =>
			{
				engine.GetServiceWithCheck<IDesigntimeJobHostManagementService>().AddJobDefinition(new JobDefinition
				{
					Id = id, Name = name, HostName = hostName, HostGroupName = "Default", Enabled = true,
					Command = new StartWorkflowCommand(), Trigger = new StartTrigger(),
				});
				return 0;
			});
		}

		/// <summary>The jobs of the host through the designer's client to it, as a signed-in developer; the fault where it is refused.</summary>
		public string GetJobs(string jobHostId)
		{
			try
			{
				return As(engine => string.Join(",", engine.GetServiceWithCheck<IDesigntimeJobHostManagementService>().CreateJobManagementService(jobHostId).GetJobs().Select(j => j.Name)));
			}
			catch (FaultException e)
			{
				return "fault: " + e.Message;
			}
		}

		/// <summary>
		/// The job's status as the jobs page's script asks the page for it, for the developer or for a user who is neither
		/// administrator nor developer; the error's type where it is refused.
		/// </summary>
		public string JobStatus(string jobHostId, Guid jobId, bool developer)
		{
			var user = developer ? Developer : new TestUser { UserId = 8, UserName = "bob", DisplayName = "Bob" };
			try
			{
				using (SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), true))
				{
					var status = SelleZo.Sequence.Jobs.Design.Web.UI.JobsManagement.GetJobStatus(jobHostId, jobId.ToString());
					return status.Status + " " + status.ActiveClass;
				}
			}
			catch (Exception e)
			{
				return e.GetType().Name;
			}
		}
	}

	/// <summary>
	/// A jobs host (the jobs engine service with its management service component) over the system database's stand-in, and
	/// the studio's jobs management page, which starts and stops the host's jobs through the host's management service.
	/// </summary>
	public class JobsManagementServiceTests : IClassFixture<JobsManagementSite>
	{
		internal static readonly string Key = Convert.ToBase64String(Enumerable.Range(1, 32).Select(b => (byte)b).ToArray());
		const string Page = "~/Web/UI/Jobs/JobsManagement.aspx";
		static readonly Guid BooksJob = new Guid("2d7f3e1a-5f4c-4b3d-8a6e-3c4d5e6f7081");
		readonly JobsManagementSite site;

		public JobsManagementServiceTests(JobsManagementSite site)
		{
			this.site = site;
		}

		/// <summary>The test's job: it runs until it is stopped.</summary>
		[DataContract]
		[JobHandler(typeof(HoldBooksHandler))]
		public sealed class HoldBooksCommand : Command
		{
		}

		public sealed class HoldBooksHandler : IJobHandler
		{
			internal static int Runs;

			public Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
			{
				Interlocked.Increment(ref Runs);
				return Task.Delay(Timeout.Infinite, cancellationToken);
			}
		}

		public sealed class HoldBooksComponentFactory : JobHostComponentFactory
		{
			public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
			{
				context.HandlerFactories.RegisterCommand(typeof(HoldBooksCommand));
				return base.CreateComponent(context, config);
			}
		}

		[Fact]
		public void TheStudiosJobsPageStartsAndStopsAJobOnARunningJobsHost()
		{
			site.Probe.AddJob(BooksJob, "Hold the books", "ledger-host");
			string path = HostConfiguration();

			string[] result = TestEngines.RunInDomain<string[]>("jobs", path, RunTheHostAndItsPage, domain => domain.SetData("studio", site.Probe), keep: true);

			// Ready before the start; queued or running after it (the job then ran); ready again after the stop, its run
			// recorded in the host's history as started and then canceled; a call signed with another key is refused.
			Assert.Equal("Ready", result[0]);
			Assert.Contains(result[1], new[] { "Queued", "Running" });
			Assert.Equal("1 run", result[2]);
			Assert.Equal("Ready", result[3]);
			Assert.StartsWith("fault: No valid API key", result[4]);
			Assert.StartsWith("started " + BooksJob + " 1 ", result[5]);
			Assert.Equal("completed " + BooksJob + " 1 Canceled  True", result[6]);
		}

		/// <summary>The jobs host's configuration: the jobs engine service over the stand-in with the ledger host, the test's command and the management service.</summary>
		string HostConfiguration()
		{
			return TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"jobs\" type=\"SelleZo.Sequence.Jobs.Configuration.JobsConfigurationSection, SelleZo.Sequence.Jobs\" />",
				"<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Jobs.Runtime.JobWorkflowEngineService, SelleZo.Sequence.Jobs.Runtime\" /></services>"
				+ "<persistence><database connectionString=\"none\" /><providers><add type=\"SystemDatabase.MemoryJobHostDataProvider, SystemDatabase\" hosts=\""
				+ ManagedJobHosts.LedgerHostId + "|ledger-host|" + site.ManagementServiceUri + "|" + Key + "\" /></providers></persistence>"
				+ "<jobs hostId=\"" + ManagedJobHosts.LedgerHostId + "\"><components>"
				+ "<add type=\"" + typeof(HoldBooksComponentFactory).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Jobs.Runtime.JobManagementServiceJobHostComponentFactory, SelleZo.Sequence.Jobs.Runtime\" />"
				+ "</components></jobs>"
				+ "</sequence.engine>");
		}

		static readonly Guid LedgerJob = new Guid("3e8a4f2b-6a5d-4c4e-9b7f-4d5e6f708192");

		[Fact]
		public void TheJobsPageTellsADeveloperAJobsStatusAndRefusesItToOtherUsers()
		{
			string[] result = TestEngines.RunInDomain<string[]>("jobs", HostConfiguration(), AskForTheLedgerJobsStatus, domain => domain.SetData("studio", site.Probe), keep: true);

			Assert.Equal(new[] { "Ready yes", "UnauthorizedAccessException" }, result);
		}

		static void AskForTheLedgerJobsStatus()
		{
			var studio = (StudioServicesProbe)AppDomain.CurrentDomain.GetData("studio");
			SystemDatabase.MemoryJobHostDataProvider.Jobs.Add(JobsEngineTests.Row(LedgerJob, "ledger", DateTime.Now.AddDays(1), new HoldBooksCommand()));
			var runtime = new WorkflowRuntime();
			runtime.Run();
			try
			{
				AppDomain.CurrentDomain.SetData("result", new[] { studio.JobStatus(ManagedJobHosts.LedgerHostId, LedgerJob, true), studio.JobStatus(ManagedJobHosts.LedgerHostId, LedgerJob, false) });
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		static void RunTheHostAndItsPage()
		{
			var studio = (StudioServicesProbe)AppDomain.CurrentDomain.GetData("studio");
			SystemDatabase.MemoryJobHostDataProvider.Jobs.Add(JobsEngineTests.Row(BooksJob, "books", DateTime.Now.AddDays(1), new HoldBooksCommand()));
			var result = new List<string>();
			var runtime = new WorkflowRuntime();
			runtime.Run();
			try
			{
				string page = studio.ProcessPage(Page, "");
				page = Post(studio, page);
				result.Add(Status(page));
				page = Post(studio, page, "StartJobLinkButton");
				result.Add(Status(page));
				for (int wait = 0; wait < 100 && HoldBooksHandler.Runs == 0; wait++)
					Thread.Sleep(100);
				result.Add(HoldBooksHandler.Runs + " run");
				result.Add(Status(Post(studio, page, "StopJobLinkButton")));
				result.Add(studio.GetJobs(ManagedJobHosts.ForeignHostId));
			}
			finally
			{
				runtime.Shutdown();
			}
			result.AddRange(JobsEngineTests.StoredRuns());
			AppDomain.CurrentDomain.SetData("result", result.ToArray());
		}

		/// <summary>The page posted back with the ledger host picked, on a click of the job's link named, if one is.</summary>
		static string Post(StudioServicesProbe studio, string page, string link = null)
		{
			var fields = new List<string> { "jobsHostComboBox=" + ManagedJobHosts.LedgerHostId };
			if (link != null)
				fields.Add("__EVENTTARGET=" + Uri.EscapeDataString(Regex.Match(page, "__doPostBack\\((?:&#39;|')([^&']*" + link + ")").Groups[1].Value));
			return studio.ProcessPage(Page, "", DesignWebPages.PostBack(page, fields.ToArray()), "application/x-www-form-urlencoded");
		}

		/// <summary>The job's status in the page's grid.</summary>
		static string Status(string page)
		{
			return Regex.Match(page, "<td>Hold the books</td><td>[^<]*</td><td>([^<]*)</td>").Groups[1].Value;
		}
	}
}
