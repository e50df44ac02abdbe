/*
 * Runs the jobs designer inside a fresh application domain configured from generated XML that
 * registers engine services, in-memory persistence providers and the design-time components of the
 * built-in commands and the e-mail listener. Each scenario is a static method that starts a
 * WorkflowRuntime, drives the designer service, and leaves a string array under the domain data
 * key "result", which RunInDomain returns to the test for comparison. Two recording services keep
 * what the engine tells them in static lists, read back by the scenario in the same domain. A
 * local IMAP server answers the e-mail account checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Proxies;
using System.Text;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs.BuiltInCommands;
using SelleZo.Sequence.Jobs.Design.Data;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Jobs.Listeners.Email;
using SelleZo.Sequence.Jobs.Listeners.Email.Design;
using SelleZo.Sequence.Jobs.Listeners.Email.Design.Services;
using SelleZo.Sequence.Jobs.Notifications;
using SelleZo.Sequence.Runtime;
using SystemDatabase;
using Xunit;
using JobDefinition = SelleZo.Sequence.Jobs.JobDefinition;

namespace SelleZo.Tests
{
	/// <summary>
	/// The jobs designer (063): its engine service with the design-time components listed under
	/// sequence.engine/jobs.designtime (061's built-in commands, 016's e-mail listener).
	/// </summary>
	public class JobsDesignTests
	{
		/// <summary>The engine's notices, as the job hosts would hear them.</summary>
		public sealed class RecordingNotificationService : WorkflowEngineService, INotificationService
		{
			/// <summary>
			/// Each entry is scope, kind ("store" or "job"), action, host name and job id, joined
			/// by spaces, in the order notifications arrive.
			/// </summary>
			internal static readonly List<string> Notices = new List<string>();

			public event EventHandler<NotificationEventArgs> Receive;

			public void Notify(NotificationMessage message)
			{
				// Both casts are tried; messages carrying any other value type are ignored and
				// leave no entry.
				var store = message as NotificationMessage<JobStoreNotification>;
				var job = message as NotificationMessage<JobNotification>;
				if (store != null)
					Notices.Add(message.Scope + " store " + store.Value.Action + " " + store.Value.JobHostName + " " + store.Value.JobId);
				if (job != null)
					Notices.Add(message.Scope + " job " + job.Value.Action + " " + job.Value.JobHostName + " " + job.Value.JobId);
			}
		}

		/// <summary>
		/// The data models the designer registers. (041's entity model workspace, the real one, reads
		/// its namespaces through System.Web, which under Mono then serves ConfigurationManager from a
		/// web.config and hides the process configuration the designer's job host reads.)
		/// </summary>
		public sealed class DataModelRegistry : WorkflowEngineService, IEntityDataModelService
		{
			/// <summary>
			/// Assembly simple names, one entry per registration call, so a repeated registration
			/// would show twice.
			/// </summary>
			internal static readonly List<string> Registered = new List<string>();

			/// <summary>
			/// Only registration is recorded; every other member throws NotSupportedException, so
			/// this service supplies no models to read.
			/// </summary>
			public void RegisterDataModel(Assembly assembly) { Registered.Add(assembly.GetName().Name); }
			public IEnumerable<SelleZo.Sequence.Data.Modeling.EntityNamespace> GetSystemNamespaces() { throw new NotSupportedException(); }
			public IEnumerable<SelleZo.Sequence.Data.Modeling.EntityNamespace> GetUserNamespaces() { throw new NotSupportedException(); }
			public IEnumerable<SelleZo.Sequence.Data.Modeling.EntityNamespace> GetExternalNamespaces() { throw new NotSupportedException(); }
			public EntityDataModel GetDataModel(SelleZo.Sequence.Data.Modeling.EntityNamespace ns) { throw new NotSupportedException(); }
			public EntityDataModel CreateUserDataModel(SelleZo.Sequence.Data.Modeling.EntityNamespace ns) { throw new NotSupportedException(); }
			public void AddUserDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void UpdateUserDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void DeleteUserDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public EntityDataModel CreateExternalDataModel(SelleZo.Sequence.Data.Modeling.EntityNamespace ns, string tableName) { throw new NotSupportedException(); }
			public void AddExternalDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void UpdateExternalDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void DeleteExternalDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void ModifyDataModels(IEnumerable<EntityDataModel> dataModels) { throw new NotSupportedException(); }
		}

		/// <summary>An IMAP server on 127.0.0.1 with an INBOX: LOGIN, LIST, LOGOUT.</summary>
		sealed class ImapServer : IDisposable
		{
			/// <summary>
			/// Listens through TestServers.Listen, which is given Serve as the handler for accepted
			/// clients.
			/// </summary>
			readonly TcpListener listener;

			internal ImapServer()
			{
				listener = TestServers.Listen(Serve);
			}

			/// <summary>
			/// The port is read from the bound endpoint rather than fixed, so callers connect to
			/// whatever port the listener holds.
			/// </summary>
			internal int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

			/// <summary>
			/// Speaks a tiny line-based IMAP subset: every line's first word is the tag echoed in
			/// the reply and the second word the verb; all other text is compared exactly.
			/// </summary>
			static void Serve(TcpClient client)
			{
				using (client)
				using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
				using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
				{
					// The untagged greeting must go first, since an IMAP client waits for it
					// before sending commands.
					writer.WriteLine("* OK test IMAP server ready");
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string[] words = line.Split(' ');
						// Only the verb is case-folded; the tag and arguments are matched as
						// received.
						string tag = words[0], verb = words[1].ToUpperInvariant();
						// Only the exact quoted login stored in the credential table gets OK;
						// anything else gets NO, which makes validation fail.
						if (verb == "LOGIN") writer.WriteLine(line == tag + " LOGIN \"support\" \"s3cret\"" ? tag + " OK LOGIN completed" : tag + " NO invalid login");
						else if (verb == "LIST")
						{
							// A LIST for any other folder still ends in tagged OK but with no
							// untagged LIST line; for example a LIST of "Archive" returns only "OK
							// LIST completed", which reads as a missing folder.
							if (line == tag + " LIST \"\" \"INBOX\"") writer.WriteLine("* LIST () \"/\" \"INBOX\"");
							writer.WriteLine(tag + " OK LIST completed");
						}
						else if (verb == "LOGOUT") { writer.WriteLine("* BYE"); writer.WriteLine(tag + " OK LOGOUT completed"); return; }
						else writer.WriteLine(tag + " BAD unknown command");
					}
				}
			}

			public void Dispose()
			{
				// Stops accepting connections; each accepted client is closed by Serve's using
				// block.
				listener.Stop();
			}
		}

		/// <summary>
		/// Builds a configuration with the services, persistence and jobs.designtime sections: the
		/// definition service, both recorders and the designer management service; memory providers
		/// for definitions, credentials and job definitions; and the two component factories. It
		/// then runs job in a domain named "jobs-design" with that file and returns its result
		/// array.
		/// </summary>
		static string[] RunInDomain(CrossAppDomainDelegate job)
		{
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"jobs.designtime\" type=\"SelleZo.Sequence.Jobs.Design.Configuration.DesigntimeJobHostConfigurationSection, SelleZo.Sequence.Jobs.Design\" />",
				"<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"" + typeof(DataModelRegistry).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(RecordingNotificationService).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Jobs.Design.Services.DesigntimeJobsHostManagementService, SelleZo.Sequence.Jobs.Design\" /></services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(CredentialTableProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemoryJobDefinitionDataProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "<jobs.designtime><components>"
				+ "<add type=\"SelleZo.Sequence.Jobs.BuiltInCommands.Design.BuiltInJobHostComponentFactory, SelleZo.Sequence.Jobs.BuiltInCommands.Design\" />"
				+ "<add type=\"SelleZo.Sequence.Jobs.Listeners.Email.Design.EmailListenerJobHostComponentFactory, SelleZo.Sequence.Jobs.Listeners.Email.Design\" />"
				+ "</components></jobs.designtime>"
				+ "</sequence.engine>");
			return TestEngines.RunInDomain<string[]>("jobs-design", path, job);
		}

		/// <summary>
		/// Fixed ids let the expected strings be built before the scenario runs.
		/// </summary>
		static readonly Guid JobId = new Guid("0c1d2e3f-4a5b-4c6d-8e7f-901a2b3c4d5e");
		static readonly Guid SpaceId = new Guid("9a8b7c6d-5e4f-4a3b-9c2d-1e0f9a8b7c6d");

		static void StoreAndDisableAStartWorkflowJob()
		{
			var result = new List<string>();
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run();
			try
			{
				var designer = engine.GetService<IDesigntimeJobHostManagementService>();
				designer.AddJobDefinition(new JobDefinition
				{
					Id = JobId,
					Name = "Nightly start",
					HostName = "host-1",
					HostGroupName = "Default",
					Enabled = true,
					ExecutionTimeLimit = TimeSpan.FromMinutes(5),
					Command = new StartWorkflowCommand { WorkflowSpaceId = SpaceId },
					Trigger = new SelleZo.Sequence.Jobs.DailyTrigger { StartBoundary = new DateTime(2026, 12, 14, 2, 0, 0) },
				});
				// Disabling after adding makes the stored definition read back with Enabled False,
				// and is what produces the notices checked by the test.
				designer.DisableJob(JobId);

				// Single throws unless exactly one definition is stored for host-1.
				JobDefinition stored = designer.GetJobDefinitions("host-1").Single();
				// One line: name, enabled flag, time limit, workflow space id, trigger class name
				// and start boundary as "yyyy-MM-dd HH:mm", separated by " | ".
				result.Add(string.Join(" | ", stored.Name, stored.Enabled, stored.ExecutionTimeLimit, ((StartWorkflowCommand)stored.Command).WorkflowSpaceId,
					stored.Trigger.GetType().Name, stored.Trigger.StartBoundary.ToString("yyyy-MM-dd HH:mm")));
				// Notices first, then registered models, each in recording order.
				result.AddRange(RecordingNotificationService.Notices);
				result.AddRange(DataModelRegistry.Registered);
			}
			finally
			{
				// Shutdown runs in finally so the engine stops even when a designer call or Single
				// throws.
				runtime.Shutdown();
			}
			// Set after the finally, so a failure leaves no result; a string array crosses the
			// domain boundary by value.
			AppDomain.CurrentDomain.SetData("result", result.ToArray());
		}

		/// <summary>
		/// The start-workflow command can be stored only because 061's component registered it with
		/// the designer's job host; a disabled job is written back and its host told to recycle it.
		/// </summary>
		[Fact]
		public void DesignerStoresAStartWorkflowJobAndTellsTheHostsOfItsChanges()
		{
			string[] result = RunInDomain(StoreAndDisableAStartWorkflowJob);

			// Expected: the disabled definition, one store notice and one job notice, both with
			// scope Jobs, action 0 and host-1, then a single registration of the designer's own
			// assembly.
			Assert.Equal(new[]
			{
				"Nightly start | False | 00:05:00 | " + SpaceId + " | DailyTrigger | 2026-12-14 02:00",
				"Jobs store 0 host-1 " + JobId,
				"Jobs job 0 host-1 " + JobId,
				"SelleZo.Sequence.Jobs.Design",
			}, result);
		}

		static void CheckAnImapAccount()
		{
			// The row's first value is the account name looked up below, followed by the login
			// that the IMAP server accepts; "Nobody" has no row.
			CredentialTableProvider.Credentials.Add(new[] { "Support mailbox", "support", "s3cret", null, null });
			var result = new List<string>();
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run();
			try
			{
				// The server is disposed before the runtime shuts down, inside the try.
				using (var server = new ImapServer())
				{
					var accounts = engine.GetService<IDesigntimeJobHostManagementService>().GetComponent<EmailListenerJobHostComponent>()
						.GetService<IEmailAccountManagementServiceProviderFactory>();
					// Both services connect without TLS to the local server on its actual port.
					IEmailAccountManagementService imap = accounts.GetEmailAccountManagementService(EmailProtocol.Imap, "Support mailbox", "127.0.0.1", server.Port, SslMode.None, null);
					IEmailAccountManagementService unknown = accounts.GetEmailAccountManagementService(EmailProtocol.Imap, "Nobody", "127.0.0.1", server.Port, SslMode.None, null);
					// Validate signs in; INBOX is listed, Archive is not, and the account without
					// a stored credential does not validate, giving "True True False False".
					result.Add(string.Join(" ", imap.Validate(), imap.FolderExists("INBOX"), imap.FolderExists("Archive"), unknown.Validate()));
				}
			}
			finally
			{
				runtime.Shutdown();
			}
			AppDomain.CurrentDomain.SetData("result", result.ToArray());
		}

		/// <summary>
		/// The e-mail listener's design-time component (016) gives the designer its account checks:
		/// an IMAP account signs in with the stored credential and finds its folders.
		/// </summary>
		[Fact]
		public void EmailListenerDesignChecksAnImapAccountWithItsStoredCredential()
		{
			Assert.Equal(new[] { "True True False False" }, RunInDomain(CheckAnImapAccount));
		}
	}
}
