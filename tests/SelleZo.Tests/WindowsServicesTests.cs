using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.DirectoryServices;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using SelleZo.Sequence;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;
using SelleZo.Sequence.WindowsServices.BRS.Providers;
using SelleZo.Sequence.WindowsServices.ADSS;
using SelleZo.Sequence.WindowsServices.ADSS.BuiltinThreads;
using SelleZo.Sequence.WindowsServices.ADSS.Providers;
using SelleZo.Sequence.WindowsServices.Subscription.Providers;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The background runtime service (084): its e-mail sender thread sends the queued messages
	/// through the SMTP server its configuration names, here a small one of the test's own on a
	/// loopback port. The queue is the system database's stand-in's message delivery store, holding one
	/// message; the engine's definition service is the test's own, holding no workflow.
	/// </summary>
	public class BackgroundRuntimeServiceTests
	{
		/// <summary>
		/// A definition service holding the workflows it is given, none when the engine's configuration
		/// creates it; it hands itself out, as the delivery inspector asks for it.
		/// </summary>
		public sealed class WorkflowsDefinitionService : WorkflowEngineService, IWorkflowDefinitionService, IServiceProviderEx
		{
			readonly Workflow[] workflows;
			public WorkflowsDefinitionService() : this(new Workflow[0]) { }
			public WorkflowsDefinitionService(params Workflow[] workflows) { this.workflows = workflows; }
			public IEnumerable<Solution> Solutions { get { return new Solution[0]; } }
			public IEnumerable<WorkflowSpace> WorkflowSpaces { get { return workflows.Select(w => w.Space); } }
			public IEnumerable<Workflow> Workflows { get { return workflows; } }
			public SystemDataManager DataManager { get { return null; } }
			public WorkflowExtensionManager ExtensionManager { get { return null; } }
			public WorkflowFactory Factory { get { return null; } }
			public GlobalWorkflowDefinition GlobalVariables { get { return null; } }
			public Solution GetSolution(Guid solutionId) { return null; }
			public bool TryGetSolution(Guid solutionId, out Solution solution) { solution = null; return false; }
			public WorkflowSpace GetWorkflowSpace(Guid workflowSpaceId) { return null; }
			public bool TryGetWorkflowSpace(Guid workflowSpaceId, out WorkflowSpace workflowSpace) { workflowSpace = null; return false; }
			public Workflow GetWorkflow(Guid workflowId) { return workflows.FirstOrDefault(w => w.Id == workflowId); }
			public bool TryGetWorkflow(Guid workflowId, out Workflow workflow) { workflow = GetWorkflow(workflowId); return workflow != null; }
			public T GetService<T>() { return (T)((IServiceProvider)this).GetService(typeof(T)); }
			object IServiceProvider.GetService(Type serviceType) { return serviceType.IsInstanceOfType(this) ? this : null; }
		}

		/// <summary>
		/// Takes one SMTP session on a loopback port and keeps its recipient and message.
		/// </summary>
		sealed class SmtpReceiver
		{
			readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			public readonly System.Threading.Tasks.Task Received;
			public string RcptTo, Data;

			public SmtpReceiver()
			{
				listener.Start();
				Received = System.Threading.Tasks.Task.Run(() =>
				{
					using (TcpClient client = listener.AcceptTcpClient())
					using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
					using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
					{
						writer.WriteLine("220 localhost ESMTP");
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							string command = line.ToUpperInvariant();
							if (command.StartsWith("RCPT TO:"))
								RcptTo = line.Substring(8).Trim();
							if (command == "DATA")
							{
								writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
								var data = new StringBuilder();
								while ((line = reader.ReadLine()) != null && line != ".")
									data.AppendLine(line);
								Data = data.ToString();
							}
							else if (command == "QUIT")
							{
								writer.WriteLine("221 Bye");
								break;
							}
							writer.WriteLine("250 OK");
						}
					}
					listener.Stop();
				});
			}

			public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
		}

		static void RunTheServiceUntilTheMessageIsSent()
		{
			var service = (ServiceBase)Activator.CreateInstance(Type.GetType("SelleZo.Sequence.WindowsServices.BRS.BackgroundRuntimeService, SelleZo.Sequence.WindowsServices.BRS", true), true);
			typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { new string[0] });
			var queue = (SystemDatabase.MemoryMessageDeliveryDataProvider)WorkflowRuntime.Engine.GetDataProvider<IMessageDeliveryDataProvider>();
			for (int i = 0; i < 300 && queue.Messages[0].SendStatus == SendStatus.NotSent; i++)
				Thread.Sleep(100);
			AppDomain.CurrentDomain.SetData("status", queue.Messages[0].Id + " " + queue.Messages[0].SendStatus + " " + queue.Messages[0].SendRetries);
			typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
		}

		[Fact]
		public void EmailSenderThreadSendsTheQueuedMessageThroughTheConfiguredSmtpServer()
		{
			var smtp = new SmtpReceiver();

			// The service's own App.config, with only the e-mail sender and the subscriber running,
			// the stand-in's queue (one message) and subscriber stores, the test's definition service
			// (the data models, which only the attachments cleaner reads, left out), and the test's
			// SMTP server; the message body template is the one the service ships (Xslt beside the
			// executable).
			string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelleZo.Sequence.WindowsServices.BRS.exe.config"))
				.Replace("interval=\"1\"", "interval=\"0\"")
				.Replace("<emailSenderThread type=\"SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.EmailSender, SelleZo.Sequence.WindowsServices.BRS\" interval=\"0\"", "<emailSenderThread type=\"SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.EmailSender, SelleZo.Sequence.WindowsServices.BRS\" interval=\"10\"")
				.Replace("smtpPort=\"25\"", "smtpPort=\"" + smtp.Port + "\"")
				.Replace("messageXsltFolder=\"Xslt\"", "messageXsltFolder=\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xslt") + "\"")
				.Replace("SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence", typeof(WorkflowsDefinitionService).AssemblyQualifiedName)
				.Replace("<add type=\"SelleZo.Sequence.Data.EntityModelWorkspaceService, SelleZo.Sequence.Extensions\" />", "");
			int start = config.IndexOf("<providers>"), end = config.IndexOf("</providers>");
			config = config.Substring(0, start) + "<providers><add type=\"" + typeof(SystemDatabase.MemoryMessageDeliveryDataProvider).AssemblyQualifiedName
				+ "\" messages=\"42:Ann Smith:asmith@toolkit.local:Invoice 42 approved:Your invoice was approved.\" /><add type=\"SystemDatabase.MemorySubscriberDataProvider, SystemDatabase\" service=\"BRS\" />" + config.Substring(end);
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, config);
			var domain = AppDomain.CreateDomain("brs", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = path });
			string status;
			try
			{
				domain.DoCallBack(RunTheServiceUntilTheMessageIsSent);
				status = (string)domain.GetData("status");
			}
			finally
			{
				AppDomain.Unload(domain);
				File.Delete(path);
			}

			Assert.True(smtp.Received.Wait(10000));
			Assert.Equal("<asmith@toolkit.local>", smtp.RcptTo);
			Assert.Contains("Subject: Invoice 42 approved", smtp.Data);
			Assert.Equal("42 Sent 1", status);
			// The body is the shipped template's, around the message's text.
			Assert.Contains("Dear Ann Smith,", smtp.Data);
			Assert.Contains("Your invoice was approved.", smtp.Data);
		}

		static void StartAndStopTheService()
		{
			var service = (ServiceBase)Activator.CreateInstance(Type.GetType("SelleZo.Sequence.WindowsServices.BRS.BackgroundRuntimeService, SelleZo.Sequence.WindowsServices.BRS", true), true);
			typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { new string[0] });
			typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
			AppDomain.CurrentDomain.SetData("status", "stopped");
		}

		[Fact]
		public void TheServiceStartsAndStopsWhenNoNotificationServiceIsRegistered()
		{
			// The service's own App.config without the notification service, with its threads off, the stand-in's
			// subscriber store and the test's definition service.
			string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelleZo.Sequence.WindowsServices.BRS.exe.config"))
				.Replace("<add type=\"SelleZo.Sequence.Notifications.Sql.SqlServiceBrokerNotificationServiceFactory, SelleZo.Sequence.Notifications.Sql\" />", "")
				.Replace("interval=\"1\"", "interval=\"0\"")
				.Replace("SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence", typeof(WorkflowsDefinitionService).AssemblyQualifiedName)
				.Replace("<add type=\"SelleZo.Sequence.Data.EntityModelWorkspaceService, SelleZo.Sequence.Extensions\" />", "");
			config = config.Substring(0, config.IndexOf("<providers>")) + "<providers><add type=\"SystemDatabase.MemorySubscriberDataProvider, SystemDatabase\" service=\"BRS\" />" + config.Substring(config.IndexOf("</providers>"));
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, config);
			var domain = AppDomain.CreateDomain("brs", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = path });
			try
			{
				domain.DoCallBack(StartAndStopTheService);
				Assert.Equal("stopped", domain.GetData("status"));
			}
			finally
			{
				AppDomain.Unload(domain);
				File.Delete(path);
			}
		}

		[Fact]
		public void AMessageOfAWorkflowStepThatIsNoMessageActivityKeepsItsSenderModeAndIsCompleted()
		{
			// The message belongs to a step that waits, as a task does, but sends no message itself.
			var space = new WorkflowSpace { Name = "Invoices", Alias = "invoices" };
			var workflow = new Workflow { Name = "Approval", Alias = "approval" };
			var step = new WaitActivity { Name = "Approve", Alias = "approve" };
			workflow.Activities.Add(step);
			space.Workflows.Add(workflow);
			var senders = new EmailSenderInfo();
			senders.PredefinedSenderEmails[Guid.Empty] = "workflows@toolkit.local";
			object inspector = Activator.CreateInstance(
				Type.GetType("SelleZo.Sequence.WindowsServices.BRS.Data.MessageDeliveryItemInspector, SelleZo.Sequence.WindowsServices", true),
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				new object[] { new WorkflowsDefinitionService(workflow), null, senders, new MessageSendingConfiguration(3, "http://toolkit.local/", "", "", "", false, "localhost", true) }, null);
			var item = new MessageDeliveryItem
			{
				Id = 42, ToName = "Ann Smith", Email = "asmith@toolkit.local", Format = MessageFormat.Html, MessageDeliveryItemType = MessageDeliveryItemType.EmailOnly,
				WorkflowId = workflow.Id, ActivityId = step.Id, Language = new CultureInfo("en-US", false)
			};

			inspector.GetType().GetMethod("OnMessageDeliveryItemCreating").Invoke(inspector, new object[] { item });

			Assert.Equal("Approval", item.WorkflowName);
			Assert.Equal("Approve", item.ActivityName);
			Assert.Equal(MessageSenderMode.SystemDefault, item.SenderMode);
			Assert.Equal("workflows@toolkit.local", item.FromEmail);
			Assert.Equal("http://toolkit.local/", item.ActionUrl);
		}
	}

	/// <summary>
	/// The directory synchronisation service (083) against Debian's slapd, started by the Toolkit's
	/// 018_SelleZoSequenceToolkit/test/ldap-server.sh (two users and a group of both). The services
	/// read their configuration from the process configuration file, so each run has an application
	/// domain of its own with its own file; the system database is the test's own provider below.
	/// </summary>
	public class WindowsServicesTests : IClassFixture<ToolkitTests.LdapServer>
	{
		readonly ToolkitTests.LdapServer ldap;

		public WindowsServicesTests(ToolkitTests.LdapServer ldap)
		{
			this.ldap = ldap;
		}

		/// <summary>
		/// Runs job in a domain whose configuration is the ADSS service's own App.config with the
		/// system database's stand-in stores in place of the SQL Server ones (one directory filter over
		/// the slapd directory, the mail of its users); returns what job kept in the domain's data.
		/// </summary>
		string RunAdss(CrossAppDomainDelegate job)
		{
			string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelleZo.Sequence.WindowsServices.ADSS.exe.config"));
			int start = config.IndexOf("<providers>"), end = config.IndexOf("</providers>");
			config = config.Substring(0, start) + "<providers><add type=\"SystemDatabase.MemoryADSynchronizationDataProvider, SystemDatabase\" filters=\"7 " + ldap.Path
				+ " (|(objectClass=user)(objectClass=group))\" properties=\"mail:User\" /><add type=\"SystemDatabase.MemorySubscriberDataProvider, SystemDatabase\" service=\"ADSS\" />" + config.Substring(end)
				.Replace("interval=\"1\"", "interval=\"0\"");
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, config);
			var domain = AppDomain.CreateDomain("adss", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = path });
			try
			{
				domain.DoCallBack(job);
				return (string)domain.GetData("log");
			}
			finally
			{
				AppDomain.Unload(domain);
				File.Delete(path);
			}
		}

		static void RunTheServiceUntilOneCycleEnds()
		{
			var service = new ADSynchronizationService();
			MethodInfo onStart = typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo onStop = typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);
			DateTime started = DateTime.UtcNow;
			onStart.Invoke(service, new object[] { new string[0] });
			var store = (SystemDatabase.MemoryADSynchronizationDataProvider)WorkflowRuntime.Engine.GetDataProvider<IADSynchronizationServiceStateDataProvider>();
			var subscribers = (SystemDatabase.MemorySubscriberDataProvider)WorkflowRuntime.Engine.GetDataProvider<ISubscriberDataProvider>();
			for (int i = 0; i < 300 && !(store.State.Value != null && store.State.Key == ServiceState.Stopped); i++)
				Thread.Sleep(100);
			var log = new List<string> { "state " + store.State.Key, "registrations " + subscribers.Registrations.Count };
			log.AddRange(store.Employees.Select(e => "user " + e.Domain + "\\" + e.UserName + " " + e.Properties["mail"] + (e.Active ? "" : " inactive")));
			log.AddRange(store.Organizations.Select(o => "group " + o.Name + " " + string.Join("|", store.Memberships.Where(m => m.Key == o.Id).Select(m => store.Employees.First(e => e.Id == m.Value).UserName).OrderBy(n => n))));
			log.Add(store.LastSyncAt(7) >= started.AddSeconds(-1) ? "synchronized 7" : "not synchronized");
			onStop.Invoke(service, null);
			log.Add("registrations " + subscribers.Registrations.Count);
			AppDomain.CurrentDomain.SetData("log", string.Join("\n", log));
		}

		[Fact]
		public void SynchronisationWritesTheDirectoryUsersAndGroupMembershipIntoTheStandIn()
		{
			var log = RunAdss(RunTheServiceUntilOneCycleEnds).Split('\n');

			// One cycle ended while the service held the only registration, which it gave up when stopped.
			Assert.Equal(new[] { "state Stopped", "registrations 1" }, log.Take(2));
			Assert.Equal(new[] { "user TOOLKIT\\asmith asmith@toolkit.local", "user TOOLKIT\\jdoe jdoe@toolkit.local" }, log.Where(l => l.StartsWith("user ")).OrderBy(l => l));
			Assert.Equal("group Clerks asmith|jdoe", Assert.Single(log, l => l.StartsWith("group ")));
			Assert.Equal(new[] { "synchronized 7", "registrations 0" }, log.Skip(log.Length - 2));
		}

		static void SynchronizeWithBothKeys()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				new ADSyncronizator().Synchronize(engine, "TOOLKIT", null, 100, 60, UniqueKeyProperty.Both, "''");
			}
			catch (ArgumentException ex)
			{
				AppDomain.CurrentDomain.SetData("log", (string)AppDomain.CurrentDomain.GetData("log") + ex.Message);
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void BothUniqueKeysAreRefusedOutsideTheBulkSynchronisationBeforeAnyWork()
		{
			Assert.Equal("The \"Both\" value of \"adUniqueKey\" is supported only in the bulk synchronization."
				+ "\r\nChange the value of \"adUniqueKey\" to \"objectGuid\" or to \"domainUserName\", or change the value of \"useBulkSynchronization\" to \"true\" in \"SelleZo.Sequence.WindowsServices.ADSS.exe.config\".",
				RunAdss(SynchronizeWithBothKeys));
		}
	}
}
