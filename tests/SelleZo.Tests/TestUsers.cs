using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;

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
		/// Runs <paramref name="job"/> in a new application domain whose configuration is the given file, as a
		/// host's process reads its own; returns what the job left in the domain's "result". The domain is
		/// unloaded and the file deleted afterwards.
		/// </summary>
		internal static T RunInDomain<T>(string name, string configurationFile, CrossAppDomainDelegate job, Action<AppDomain> prepare = null)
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
				AppDomain.Unload(domain);
				File.Delete(configurationFile);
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
