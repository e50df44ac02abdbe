// What the tests share: the test user; engines from a configuration of the test's own; the waiting activity and
// the Start-to-End workflow; the credentials table; servers on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Tests
{
	/// <summary>
	/// A user of the tests, as the engine knows one: each test sets the values it needs in the initialiser;
	/// the others are an active user's, with no e-mail or calendar of its own, in the invariant culture and UTC.
	/// </summary>
	sealed class TestUser : IUserInfo
	{
		public TestUser()
		{
			IsActive = true;
			Culture = CultureInfo.InvariantCulture;
			TimeZone = TimeZoneInfo.Utc;
			Ltr = true;
		}

		public int UserId { get; set; }
		public string UserName { get; set; }
		public string Domain { get; set; }
		public string DisplayName { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string DateFormat { get; set; }
		public bool IsActive { get; set; }
		public Guid CalendarId { get; set; }
		public CultureInfo Culture { get; set; }
		public TimeZoneInfo TimeZone { get; set; }
		public bool Ltr { get; set; }
		public bool IsAdministrator { get; set; }
		public bool IsDeveloper { get; set; }
	}

	/// <summary>
	/// An engine as the tests build it, from a configuration file of their own as a host's configuration
	/// lists it: the engine's section group declaring the sections the test uses, then the test's settings.
	/// </summary>
	static class TestEngines
	{
		internal const string ServicesSection = "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />";
		internal const string PersistenceSection = "<section name=\"persistence\" type=\"SelleZo.Sequence.Configuration.WorkflowEnginePersistenceConfigurationSection, SelleZo.Sequence\" />";

		/// <summary>
		/// The memory definition store's "activityTypes" ("typeId=type name;…") for the given activity classes,
		/// each under the type id of its metadata.
		/// </summary>
		internal static string ActivityTypes(params Type[] types)
		{
			return string.Join(";", types.Select(type => ((ActivityMetadataAttribute)Attribute.GetCustomAttribute(type, typeof(ActivityMetadataAttribute))).Guid + "=" + type.AssemblyQualifiedName));
		}

		/// <summary>
		/// Writes the configuration file at <paramref name="path"/>: the engine's section group declaring
		/// <paramref name="sections"/>, then <paramref name="settings"/> (the engine's section and whatever else
		/// the file holds). Returns the path.
		/// </summary>
		internal static string WriteConfiguration(string path, string sections, string settings)
		{
			File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ sections + "</sectionGroup></configSections>" + settings + "</configuration>");
			return path;
		}

		/// <summary>The same, in a new file of the temporary folder.</summary>
		internal static string WriteConfiguration(string sections, string settings)
		{
			return WriteConfiguration(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config"), sections, settings);
		}

		/// <summary>The setup of an engine from a configuration file (the setup's constructor is internal to the runtime).</summary>
		internal static WorkflowEngineSetup Setup(string configurationFile)
		{
			var setup = (WorkflowEngineSetup)Activator.CreateInstance(typeof(WorkflowEngineSetup), true);
			setup.EngineType = typeof(WorkflowEngine);
			setup.ConfigurationFile = configurationFile;
			return setup;
		}

		/// <summary>Runs an engine from a new configuration file, written as <see cref="WriteConfiguration(string, string)"/> writes it.</summary>
		internal static IWorkflowEngine Run(WorkflowRuntime runtime, string sections, string settings)
		{
			return runtime.Run(Setup(WriteConfiguration(sections, settings)));
		}

		/// <summary>
		/// Runs <paramref name="test"/> with the engine <paramref name="run"/> starts in a new runtime, and shuts
		/// the runtime down afterwards.
		/// </summary>
		internal static void WithEngine(Func<WorkflowRuntime, IWorkflowEngine> run, Action<IWorkflowEngine> test)
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = run(runtime);
			try
			{
				test(engine);
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		/// <summary>
		/// Runs <paramref name="job"/> in a new application domain whose configuration is the given file, as a
		/// host's process reads its own; returns what the job left in the domain's "result". The domain is
		/// unloaded and the file deleted afterwards.
		/// </summary>
		/// <remarks>
		/// A domain that opened a WCF service host is kept (<paramref name="keep"/>): Mono frees the code it made for the
		/// host's listener with the domain that made it, and a host opened after that crashes the process.
		/// </remarks>
		internal static T RunInDomain<T>(string name, string configurationFile, CrossAppDomainDelegate job, Action<AppDomain> prepare = null, bool keep = false)
		{
			var domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configurationFile });
			if (prepare != null)
				prepare(domain);
			try
			{
				domain.DoCallBack(job);
				return (T)domain.GetData("result");
			}
			finally
			{
				if (!keep)
					AppDomain.Unload(domain);
				File.Delete(configurationFile);
			}
		}
	}

	/// <summary>
	/// Waits, as a task does, until it is run again with input: the first run leaves the
	/// instance pending, a run with input data marks it executed.
	/// </summary>
	[Serializable]
	[ActivityMetadata(WaitActivity.TypeId)]
	[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
	public sealed class WaitActivity : Activity
	{
		public const string TypeId = "{5B1E4F0C-2D7A-4C36-9E1B-8A0F3C6D2E71}";

		protected internal override void Execute(ActivityExecutionContext ctx)
		{
			ctx.CurrentInstance.SetStatus(ctx.InputData == null ? ActivityInstanceStatus.Pending : ActivityInstanceStatus.Executed);
		}
	}

	/// <summary>
	/// The workflows of the tests.
	/// </summary>
	static class TestWorkflows
	{
		/// <summary>
		/// Start, the given activities in a row, End; each link followed automatically.
		/// </summary>
		internal static Workflow Flow(string name, params Activity[] steps)
		{
			var workflow = new Workflow();
			workflow.Name = name;

			var activities = new List<Activity> { new StartEventActivity { Name = "Start" } };
			activities.AddRange(steps);
			activities.Add(new EndEventActivity { Name = "End" });

			foreach (Activity activity in activities)
				workflow.Activities.Add(activity);
			for (int i = 1; i < activities.Count; i++)
				workflow.Links.Add(new Link { SourceActivityId = activities[i - 1].Id, TargetActivityId = activities[i].Id });

			return workflow;
		}
	}

	/// <summary>
	/// The credentials system table of the tests' engines: the credentials a test adds, each password stored encrypted.
	/// </summary>
	public sealed class CredentialTableProvider : IDbSystemDataSourceProvider
	{
		/// <summary>
		/// The credential rows: name, user name, password, credential string, credential type.
		/// </summary>
		internal static readonly List<string[]> Credentials = new List<string[]>();

		public void Initialize(NameValueCollection config) { }

		IEnumerable<DbPredefinedDataSourceDefinition> IDbSystemDataSourceProvider.GetSystemTablesDataSources()
		{
			return new[] { CredentialTable() };
		}

		IEnumerable<DbPredefinedDataSourceDefinition> IDbSystemDataSourceProvider.GetSystemTablesDataSources(Assembly assembly)
		{
			return assembly == null ? new[] { CredentialTable() } : new DbPredefinedDataSourceDefinition[0];
		}

		static MemorySystemTable CredentialTable()
		{
			return new MemorySystemTable(CredentialDefinition.TableDataSourceGuid, "tblCredentials", table =>
			{
				foreach (string column in new[] { "fldGuid", "fldName", "fldUserName", "fldPassword", "fldCredentialString", "fldCredentialType" })
					table.Columns.Add(column, column == "fldGuid" ? typeof(Guid) : typeof(string));
				foreach (string[] credential in Credentials)
					table.Rows.Add(Guid.NewGuid(), credential[0], credential[1], Cryptography.Encrypt(credential[2]), credential[3], credential[4]);
			});
		}
	}

	/// <summary>
	/// A system table of the tests' engines, keyed by fldGuid: the data manager reads it afresh each time, as the
	/// fill gives its columns and rows.
	/// </summary>
	sealed class MemorySystemTable : DbPredefinedDataSourceDefinition
	{
		readonly Action<DataTable> fill;

		public MemorySystemTable(Guid id, string tableName, Action<DataTable> fill)
			: base(new[] { "fldGuid" }, id, false, true)
		{
			TableName = tableName;
			this.fill = fill;
		}

		public override IDataSourceExecutor GetExecutor()
		{
			return (IDataSourceExecutor)new TableLoader(fill).GetTransparentProxy();
		}

		sealed class TableLoader : RealProxy
		{
			readonly Action<DataTable> fill;

			public TableLoader(Action<DataTable> fill) : base(typeof(IDbTableDataSourceExecutor)) { this.fill = fill; }

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				if (call.MethodName != "LoadDataTable" || call.ArgCount != 2)
					return new ReturnMessage(new NotSupportedException(call.MethodName), call);

				fill((DataTable)call.Args[0]);
				return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
			}
		}
	}

	/// <summary>
	/// The tests' servers on 127.0.0.1: a listener on a free port that serves each client on a thread of its own.
	/// </summary>
	static class TestServers
	{
		internal static TcpListener Listen(Action<TcpClient> serve)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient client = listener.AcceptTcpClient();
						new Thread(() => serve(client)) { IsBackground = true }.Start();
					}
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			}) { IsBackground = true }.Start();
			return listener;
		}
	}
}
