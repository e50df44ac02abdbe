/*
 * End-to-end tests of the job listeners, each run in its own application domain by a jobs engine
 * configured for in-memory persistence with the e-mail listener host component. For each protocol
 * the test starts a loopback mail server holding one message, adds a credential row, and stores a
 * job that a time trigger starts shortly after the runtime begins. The message the listener hands
 * to the job's topic is described by a subscriber, which acknowledges it through the job's
 * acknowledgement queue; the test then reads the run history and checks whether the server still
 * holds the message. Results travel back as the domain's "result" data. The last two tests drive
 * the e-mail listener's designer view against a stub page, job host and account service to check
 * its connection test.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Data;
using SelleZo.Sequence.Jobs.Listeners.Email;
using SelleZo.Sequence.Jobs.Runtime;
using SelleZo.Sequence.MBus;
using SelleZo.Sequence.Runtime;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// Every listener test writes a fresh configuration and runs in a new domain, so the static
	/// job, history and credential collections start over for each one.
	/// </summary>
	public class EmailListenersTests
	{
		/// <summary>
		/// A POP3 server on 127.0.0.1 holding the test's mailbox: USER/PASS, UIDL, LIST, RETR, DELE
		/// (applied at QUIT), QUIT.
		/// </summary>
		sealed class Pop3Server : IDisposable
		{
			/// <summary>
			/// Bound through TestServers.Listen, which is handed Serve, and read back for its port,
			/// which the tests put into the listener command.
			/// </summary>
			readonly TcpListener listener;
			/// <summary>
			/// Each entry pairs a message's UIDL value with its raw text. The list is shared by all
			/// sessions and is locked whenever it is read or changed.
			/// </summary>
			internal readonly List<KeyValuePair<string, string>> Mailbox = new List<KeyValuePair<string, string>>();
			readonly string user, password;

			internal Pop3Server(string user, string password)
			{
				this.user = user;
				this.password = password;
				listener = TestServers.Listen(Serve);
			}

			internal int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

			/// <summary>
			/// Holds the whole session state for one client: whether it has signed in, the user it
			/// gave, a snapshot of the mailbox and the UIDs marked for deletion.
			/// </summary>
			void Serve(TcpClient client)
			{
				using (client)
				using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
				using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
				{
					writer.WriteLine("+OK test POP3 server");
					// Deletions are only recorded during the session and applied at QUIT, so a
					// session that ends without QUIT deletes nothing.
					bool signedIn = false;
					string givenUser = null;
					var deleted = new HashSet<string>();
					List<KeyValuePair<string, string>> box = null;
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						// Commands are split on single spaces, so the arguments are words[1]
						// onward.
						string[] words = line.Split(' ');
						string verb = words[0].ToUpperInvariant();
						if (verb == "USER") { givenUser = words[1]; writer.WriteLine("+OK"); }
						else if (verb == "PASS")
						{
							// The password is the rest of the line after "PASS " (five
							// characters), so it may contain spaces. The user must match the name
							// given in the USER command.
							signedIn = givenUser == user && line.Substring(5) == password;
							writer.WriteLine(signedIn ? "+OK" : "-ERR invalid login");
							// The mailbox is copied at PASS, so message numbers stay fixed for the
							// session even if the test adds or removes messages meanwhile.
							lock (Mailbox) box = Mailbox.ToList();
						}
						else if (verb == "QUIT")
						{
							lock (Mailbox) Mailbox.RemoveAll(m => deleted.Contains(m.Key));
							writer.WriteLine("+OK bye");
							return;
						}
						else if (!signedIn) writer.WriteLine("-ERR sign in first");
						else if (verb == "UIDL" || verb == "LIST")
						{
							writer.WriteLine("+OK");
							// Message numbers are 1-based. UIDL lists, for example, "1 uid-7", and
							// LIST gives the size as the text's character count, which equals its
							// byte count for ASCII text.
							for (int i = 0; i < box.Count; i++)
								writer.WriteLine((i + 1) + " " + (verb == "UIDL" ? box[i].Key : box[i].Value.Length.ToString()));
							writer.WriteLine(".");
						}
						else if (verb == "RETR")
						{
							writer.WriteLine("+OK");
							// Lines starting with "." are sent with an extra dot, so the message's
							// ".signature" line goes out as "..signature". The test's expected
							// body ending in ".signature" shows that the client strips the extra
							// dot again. The message's final CRLF leaves an empty last piece, sent
							// as a blank line before the "." terminator.
							foreach (string text in box[int.Parse(words[1]) - 1].Value.Split(new[] { "\r\n" }, StringSplitOptions.None))
								writer.WriteLine(text.StartsWith(".") ? "." + text : text);
							writer.WriteLine(".");
						}
						else if (verb == "DELE") { deleted.Add(box[int.Parse(words[1]) - 1].Key); writer.WriteLine("+OK"); }
						else writer.WriteLine("-ERR unknown command");
					}
				}
			}

			public void Dispose()
			{
				// Stops accepting connections; sessions already running keep their own streams.
				listener.Stop();
			}
		}

		/// <summary>
		/// A Graph mail service on 127.0.0.1: a token endpoint for the test's application, and one
		/// mailbox with its folders and messages (as Graph's JSON) read and deleted through the
		/// REST paths the listener uses.
		/// </summary>
		sealed class GraphServer : IDisposable
		{
			/// <summary>
			/// Folders map a folder id to its display name and Messages map a message id to its
			/// JSON. Requests records every call as method, path and query.
			/// </summary>
			readonly HttpListener listener = new HttpListener();
			internal readonly Dictionary<string, string> Folders = new Dictionary<string, string>();
			internal readonly Dictionary<string, string> Messages = new Dictionary<string, string>();
			internal readonly List<string> Requests = new List<string>();

			internal GraphServer(int port)
			{
				// Listens on the port the test found free, the same one the listener reaches
				// through the GraphApiBaseUrl setting and the token endpoint of the credential.
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				// A background thread serves one request at a time. Closing the listener makes
				// GetContext throw, and catching those exceptions ends the loop without failing
				// the test run.
				new Thread(() =>
				{
					try
					{
						while (true)
							Serve(listener.GetContext());
					}
					catch (HttpListenerException) { }
					catch (ObjectDisposedException) { }
					catch (InvalidOperationException) { }
				}) { IsBackground = true }.Start();
			}

			void Serve(HttpListenerContext context)
			{
				string path = context.Request.Url.AbsolutePath;
				// The query is unescaped first, so the folder filter can be matched as plain text.
				string query = Uri.UnescapeDataString(context.Request.Url.Query);
				int status = 200;
				string body = null;
				lock (Requests) Requests.Add(context.Request.HttpMethod + " " + path + query);
				// The token endpoint answers only a client-credentials request carrying the test
				// application's id and secret, and it returns the bearer token that every other
				// path then requires.
				if (path == "/token")
				{
					string form = new StreamReader(context.Request.InputStream).ReadToEnd();
					if (form.Contains("client_id=app-1") && form.Contains("client_secret=app-secret") && form.Contains("grant_type=client_credentials"))
						body = "{\"access_token\":\"tok-1\",\"token_type\":\"Bearer\",\"expires_in\":3600}";
					else
						status = 401;
				}
				else if (context.Request.Headers["Authorization"] != "Bearer tok-1")
				{
					status = 401;
				}
				else if (path == "/v1.0/users/support@example.com/mailFolders")
				{
					// The folder name is everything after "DisplayName eq '" (16 characters), with
					// trailing quotes trimmed. A query ending in "DisplayName eq 'Inbox'" thus
					// yields "Inbox", which holds only while the filter ends the query.
					string name = query.Substring(query.IndexOf("DisplayName eq '") + 16).TrimEnd('\'');
					body = "{\"value\":[" + string.Join(",", Folders.Where(f => f.Value == name).Select(f => "{\"id\":\"" + f.Key + "\",\"displayName\":\"" + f.Value + "\"}")) + "]}";
				}
				else if (path.StartsWith("/v1.0/users/support@example.com/mailFolders/inbox-1/messages"))
				{
					lock (Messages) body = "{\"value\":[" + string.Join(",", Messages.Keys.Select(id => "{\"id\":\"" + id + "\"}")) + "]}";
				}
				else if (path.StartsWith("/v1.0/users/support@example.com/messages/"))
				{
					string id = path.Substring(path.LastIndexOf('/') + 1);
					lock (Messages)
					{
						if (!Messages.ContainsKey(id)) status = 404;
						else if (context.Request.HttpMethod == "DELETE") { Messages.Remove(id); status = 204; }
						else body = Messages[id];
					}
				}
				else status = 404;

				context.Response.StatusCode = status;
				if (body != null)
				{
					// Bodies are sent as UTF-8 JSON; replies without a body carry only the status
					// code.
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					context.Response.ContentType = "application/json";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				context.Response.Close();
			}

			public void Dispose()
			{
				listener.Close();
			}
		}

		/// <summary>
		/// An IMAP server on 127.0.0.1 holding the test's folders: LOGIN, SELECT/EXAMINE, FETCH (UID),
		/// UID FETCH BODY.PEEK[], UID COPY, UID STORE \\Deleted, EXPUNGE, LOGOUT.
		/// </summary>
		sealed class ImapServer : IDisposable
		{
			readonly TcpListener listener;
			/// <summary>
			/// Folder names compare without regard to case, as IMAP does for INBOX.
			/// </summary>
			internal readonly Dictionary<string, List<KeyValuePair<int, string>>> Folders = new Dictionary<string, List<KeyValuePair<int, string>>>(StringComparer.OrdinalIgnoreCase);
			/// <summary>
			/// UIDs are pre-incremented, so the first message added gets 101, which is the UID in
			/// the IMAP test's expected correlation id.
			/// </summary>
			int nextUid = 100;

			internal ImapServer()
			{
				listener = TestServers.Listen(Serve);
			}

			internal int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

			/// <summary>
			/// Adds a message to a folder under the next UID and creates the folder on first use.
			/// </summary>
			internal void Add(string folder, string message)
			{
				lock (Folders)
				{
					if (!Folders.ContainsKey(folder)) Folders[folder] = new List<KeyValuePair<int, string>>();
					Folders[folder].Add(new KeyValuePair<int, string>(++nextUid, message));
				}
			}

			void Serve(TcpClient client)
			{
				using (client)
				using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
				using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
				{
					writer.WriteLine("* OK test IMAP server ready");
					// The selected folder and the UIDs marked deleted belong to the session. The
					// folder contents are shared and locked for each command.
					string selected = null;
					var deleted = new HashSet<int>();
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string[] words = line.Split(' ');
						// Every line is a tag and a verb. For UID commands the next word is joined
						// to the verb, so "a5 UID FETCH 101 ..." becomes the verb "UID FETCH" with
						// the UID in words[3].
						string tag = words[0], verb = words[1].ToUpperInvariant();
						if (verb == "UID") verb += " " + words[2].ToUpperInvariant();
						lock (Folders)
						{
							// The box is null until a SELECT or EXAMINE has named a folder.
							List<KeyValuePair<int, string>> box = selected == null ? null : Folders[selected];
							// The login line must match the quoted test user and password exactly.
							if (verb == "LOGIN") writer.WriteLine(line == tag + " LOGIN \"support\" \"s3cret\"" ? tag + " OK LOGIN completed" : tag + " NO invalid login");
							else if (verb == "SELECT" || verb == "EXAMINE")
							{
								// The quoted folder name is stored without its quotes and must
								// already exist in Folders.
								selected = words[2].Trim('"');
								writer.WriteLine("* " + Folders[selected].Count + " EXISTS");
								writer.WriteLine(tag + " OK done");
							}
							else if (verb == "FETCH")
							{
								// Lists every message's sequence number and UID, whatever range or
								// items were asked for.
								for (int i = 0; i < box.Count; i++)
									writer.WriteLine("* " + (i + 1) + " FETCH (UID " + box[i].Key + ")");
								writer.WriteLine(tag + " OK FETCH completed");
							}
							else if (verb == "UID FETCH")
							{
								int i = box.FindIndex(m => m.Key == int.Parse(words[3]));
								// The body is sent as a literal whose {n} prefix is the text's
								// character count, which equals its byte count for ASCII messages,
								// followed by the raw text and the closing parenthesis.
								writer.WriteLine("* " + (i + 1) + " FETCH (UID " + box[i].Key + " BODY[] {" + box[i].Value.Length + "}");
								writer.Write(box[i].Value);
								writer.WriteLine(")");
								writer.WriteLine(tag + " OK FETCH completed");
							}
							else if (verb == "UID COPY")
							{
								// Copying creates the target folder if needed and gives the copy a
								// new UID. A move thus becomes copy, store and expunge, which
								// leaves "inbox 0, done 1".
								string target = words[4].Trim('"');
								if (!Folders.ContainsKey(target)) Folders[target] = new List<KeyValuePair<int, string>>();
								Folders[target].Add(new KeyValuePair<int, string>(++nextUid, box.Single(m => m.Key == int.Parse(words[3])).Value));
								writer.WriteLine(tag + " OK COPY completed");
							}
							else if (verb == "UID STORE") { deleted.Add(int.Parse(words[3])); writer.WriteLine(tag + " OK STORE completed"); }
							else if (verb == "EXPUNGE") { box.RemoveAll(m => deleted.Contains(m.Key)); writer.WriteLine(tag + " OK EXPUNGE completed"); }
							else if (verb == "LOGOUT") { writer.WriteLine("* BYE"); writer.WriteLine(tag + " OK LOGOUT completed"); return; }
							else writer.WriteLine(tag + " BAD unknown command");
						}
					}
				}
			}

			public void Dispose()
			{
				listener.Stop();
			}
		}

		/// <summary>
		/// Carries only the two settings the test sets, under the data contract name and namespace
		/// the jobs host reads job settings with.
		/// </summary>
		[DataContract(Name = "Settings", Namespace = "http://schemas.vendor.example/sequence/jobs/2014/12")]
		sealed class Settings
		{
			[DataMember] public bool Enabled { get; set; }
			[DataMember] public TimeSpan ExecutionTimeLimit { get; set; }
		}

		/// <summary>
		/// The serializer's root type is T, and the known types let a derived command or trigger be
		/// written under that root. Returns the XML as UTF-8 text.
		/// </summary>
		static string Serialize<T>(object value, params Type[] knownTypes)
		{
			var serializer = new DataContractSerializer(typeof(T), knownTypes);
			using (var stream = new MemoryStream())
			{
				serializer.WriteObject(stream, value);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static string[] RunInDomain(CrossAppDomainDelegate job, string appSettings = "", int port = 0)
		{
			// The jobs section's hostId matches the memory host entry, whose name "mail-host" is
			// the host that RunListenerJob assigns the job to. Without that match the job would
			// not be run by this engine.
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"jobs\" type=\"SelleZo.Sequence.Jobs.Configuration.JobsConfigurationSection, SelleZo.Sequence.Jobs\" />",
				"<appSettings>" + appSettings + "</appSettings><sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Jobs.Runtime.JobWorkflowEngineService, SelleZo.Sequence.Jobs.Runtime\" /></services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" /><providers>"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(CredentialTableProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SystemDatabase.MemoryJobHostDataProvider, SystemDatabase\" hosts=\"3d2c1b0a-9f8e-4d7c-8b6a-5f4e3d2c1b0a|mail-host||\" />"
				+ "</providers></persistence>"
				+ "<jobs hostId=\"3d2c1b0a-9f8e-4d7c-8b6a-5f4e3d2c1b0a\" maxConcurrencyLevel=\"2\"><components>"
				+ "<add type=\"SelleZo.Sequence.Jobs.Listeners.Email.EmailListenerJobHostComponentFactory, SelleZo.Sequence.Jobs.Listeners.Email\" />"
				+ "<add type=\"" + typeof(ServiceBusCommandsComponentFactory).AssemblyQualifiedName + "\" />"
				+ "</components></jobs>"
				+ "</sequence.engine>");
			// Runs the job delegate in a new domain named "mail-jobs" using the written
			// configuration, and passes the port as domain data for the Graph test. Each delegate
			// stores its lines as the domain's "result" data.
			return TestEngines.RunInDomain<string[]>("mail-jobs", path, job, domain => domain.SetData("port", port));
		}

		static readonly Guid Pop3Job = new Guid("5e4d3c2b-1a09-4f8e-a7d6-c5b4a3928170");

		/// <summary>
		/// The message is multipart with a quoted-printable text part and a base64 attachment. It
		/// has an encoded-word subject, X-Priority 1 and a body line starting with ".", which
		/// exercises POP3 dot stuffing.
		/// </summary>
		const string Message = "Return-Path: <ann@customer.example>\r\n"
			+ "Received: from mx.customer.example by mail.example; Tue, 3 Mar 2026 09:15:02 +0100\r\n"
			+ "Message-ID: <order-42@customer.example>\r\n"
			+ "From: \"Ann Lee\" <ann@customer.example>\r\n"
			+ "To: support@example.com, \"Bob\" <bob@example.com>\r\n"
			+ "Subject: =?utf-8?B?T3JkZXIgNDIg4oCTIGRhbWFnZWQ=?=\r\n"
			+ "Date: Tue, 3 Mar 2026 09:14:55 +0100\r\n"
			+ "X-Priority: 1\r\n"
			+ "MIME-Version: 1.0\r\n"
			+ "Content-Type: multipart/mixed; boundary=\"b1\"\r\n"
			+ "\r\n"
			+ "--b1\r\n"
			+ "Content-Type: text/plain; charset=utf-8\r\n"
			+ "Content-Transfer-Encoding: quoted-printable\r\n"
			+ "\r\n"
			+ "The box arrived broken.\r\n"
			+ ".signature\r\n"
			+ "--b1\r\n"
			+ "Content-Type: application/pdf; name=\"photo.pdf\"\r\n"
			+ "Content-Disposition: attachment; filename=\"photo.pdf\"\r\n"
			+ "Content-Transfer-Encoding: base64\r\n"
			+ "\r\n"
			+ "JVBERi0xLjQ=\r\n"
			+ "--b1--\r\n";

		/// <summary>
		/// The engine runs the stored listener job; a subscriber of the job's topic describes the
		/// message it is handed and acknowledges it.
		/// </summary>
		static List<string> RunListenerJob(Guid jobId, Command command, Func<Message, string> describe, int timeLimitSeconds = 60)
		{
			// Collects the lines the subscriber writes, followed by one line per history record of
			// the job.
			var result = new List<string>();
			// The job is stored before the runtime starts. Its trigger fires two seconds from now,
			// which leaves time for the subscriber below to open before the first message.
			MemoryJobHostDataProvider.Jobs.Add(new JobData
			{
				Id = jobId,
				Name = "Mailbox",
				HostName = "mail-host",
				HostGroupName = "Default",
				SettingsXml = Serialize<Settings>(new Settings { Enabled = true, ExecutionTimeLimit = TimeSpan.FromSeconds(timeLimitSeconds) }),
				CommandXml = Serialize<Command>(command, command.GetType()),
				TriggerXml = Serialize<Trigger>(new TimeTrigger { StartBoundary = DateTime.Now.AddSeconds(2) }, typeof(TimeTrigger)),
			});

			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run();
			try
			{
				// The message bus is reached through the job engine service's own service
				// provider.
				var bus = (IMessageBus)((IServiceProvider)engine.GetService<JobWorkflowEngineService>()).GetService(typeof(IMessageBus));
				// The topic is named by the job id. The acknowledgement queue name is the job id
				// followed by "_AcknowledgementQueue".
				TopicSubscriber subscriber = bus.CreateTopicSubscriber(jobId.ToString(), "test");
				Queue acknowledgements = bus.CreateQueue(jobId + "_AcknowledgementQueue");
				acknowledgements.Open();
				subscriber.OnMessageAsync(async (message, token) =>
				{
					// Handlers run asynchronously, so each write to the result list is locked.
					lock (result)
						result.Add(message.CorrelationId + " | " + describe(message));
					// Acknowledges with the same CorrelationId. The listener then deletes or moves
					// the mail, which the tests check through what is left on the server.
					await acknowledgements.SendAsync(new Message { CorrelationId = message.CorrelationId }, token);
				});
				subscriber.Open();

				// Polls the history every 100 ms for at most 20 seconds and stops at the first
				// completed run.
				DateTime until = DateTime.Now.AddSeconds(20);
				while (DateTime.Now < until)
				{
					lock (MemoryJobHostDataProvider.History)
						if (MemoryJobHostDataProvider.History.Any(r => r.Completed))
							break;
					Thread.Sleep(100);
				}
			}
			finally
			{
				// The runtime is shut down in every case, so the job stops before the server it
				// talks to is disposed.
				runtime.Shutdown();
			}
			lock (MemoryJobHostDataProvider.History)
				result.AddRange(MemoryJobHostDataProvider.History.Select(r => r.Completed ? "completed " + r.Result + " " + r.Error : "started"));
			return result;
		}

		/// <summary>
		/// Lets the describing lambda take its parameter type from the body, so it can use the
		/// mail's members.
		/// </summary>
		static string Describe<T>(T body, Func<T, string> describe)
		{
			return describe(body);
		}

		static void RunThePop3ListenerJob()
		{
			using (var server = new Pop3Server("support", "s3cret"))
			{
				server.Mailbox.Add(new KeyValuePair<string, string>("uid-7", Message));
				// The credential row holds the name the command refers to, the user and the
				// password, with no extra settings or definition type.
				CredentialTableProvider.Credentials.Add(new[] { "Support mailbox", "support", "s3cret", null, null });
				var command = new EmailListenerCommand
				{
					Protocol = EmailProtocol.Pop3,
					EmailServer = "127.0.0.1",
					Port = server.Port,
					SslMode = SslMode.None,
					CredentialName = "Support mailbox",
					IncludeAttachmentsAndLinkedResources = true,
				};
				// The description lists the subject, the sender, the To addresses, the priority,
				// the trimmed text body, the attachment's name and content, and the received time
				// as UTC hours, minutes and seconds.
				List<string> result = RunListenerJob(Pop3Job, command, message => Describe(message.GetBody<SelleZo.Sequence.Jobs.Listeners.Email.MailMessage>(), mail => string.Join(" | ", mail.Subject, mail.From.Single().ToString(),
					string.Join(",", mail.To.Select(a => a.Address)), mail.Priority, mail.BodyText.Trim(),
					mail.Attachments.Single().FileName + " " + Encoding.ASCII.GetString(mail.Attachments.Single().Content),
					mail.ReceivedDate.Value.ToUniversalTime().ToString("HH:mm:ss"))));
				// Read after the runtime has shut down, so any deletion made at QUIT is already
				// applied.
				lock (server.Mailbox)
					result.Add("left on server: " + server.Mailbox.Count);
				AppDomain.CurrentDomain.SetData("result", result.ToArray());
			}
		}

		[Fact]
		public void Pop3ListenerHandsOnTheMailboxMessageAndDeletesItWhenAcknowledged()
		{
			string[] result = RunInDomain(RunThePop3ListenerJob);

			// The correlation id joins the Message-ID without its angle brackets, a counter and
			// the UIDL value. X-Priority 1 becomes High. The Received header's 09:15:02 +0100
			// becomes 08:15:02, so ReceivedDate comes from that header and not from Date.
			Assert.Equal("order-42@customer.example|1|uid-7 | Order 42 – damaged | \"Ann Lee\" <ann@customer.example> | support@example.com,bob@example.com | High"
				+ " | The box arrived broken.\r\n.signature | photo.pdf %PDF-1.4 | 08:15:02", Assert.Single(result, r => r.Contains("|")));
			Assert.Contains("completed Succeeded ", result);
			Assert.Contains("left on server: 0", result);
		}

		static readonly Guid GraphJob = new Guid("6f5e4d3c-2b1a-4098-b7e6-d5c4b3a29180");

		const string GraphMessage = "{\"id\":\"AAMk-1\",\"internetMessageId\":\"<quote-7@partner.example>\",\"subject\":\"Quote 7\","
			+ "\"from\":{\"emailAddress\":{\"address\":\"li@partner.example\",\"name\":\"Li Wei\"}},"
			+ "\"toRecipients\":[{\"emailAddress\":{\"address\":\"support@example.com\",\"name\":\"Support\"}}],\"ccRecipients\":[],\"bccRecipients\":[],\"replyTo\":[],"
			+ "\"importance\":\"low\",\"sentDateTime\":\"2026-03-03T08:00:00Z\",\"receivedDateTime\":\"2026-03-03T08:00:05Z\",\"hasAttachments\":true,"
			+ "\"body\":{\"contentType\":\"html\",\"content\":\"<p>Please quote.</p>\"},"
			+ "\"internetMessageHeaders\":[{\"name\":\"In-Reply-To\",\"value\":\"<quote-6@example.com>\"}],"
			+ "\"attachments\":[{\"@odata.type\":\"#microsoft.graph.fileAttachment\",\"id\":\"at-1\",\"name\":\"specs.txt\",\"contentType\":\"text/plain\",\"size\":5,\"isInline\":false,\"contentBytes\":\"c3BlY3M=\"}]}";

		/// <summary>
		/// Reads the port that RunInDomain put into this domain's data, which is the port the base
		/// URL setting points at.
		/// </summary>
		static void RunTheGraphListenerJob()
		{
			int port = (int)AppDomain.CurrentDomain.GetData("port");
			using (var server = new GraphServer(port))
			{
				server.Folders.Add("inbox-1", "Inbox");
				server.Messages.Add("AAMk-1", GraphMessage);
				// The extra column holds the token endpoint setting, and the last one names the
				// OAuth2 client credential definition type that reads it.
				CredentialTableProvider.Credentials.Add(new[] { "Graph app", "app-1", "app-secret", "TokenEndpoint=http://127.0.0.1:" + port + "/token",
					"SelleZo.Sequence.IdentityModel.OAuth.OAuth2ClientCredentialDefinition, SelleZo.Sequence.IdentityModel.OAuth, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1" });
				var command = new EmailListenerCommand
				{
					Protocol = EmailProtocol.Graph,
					SmtpAddress = "support@example.com",
					Folder = "Inbox",
					CredentialName = "Graph app",
					IncludeAttachmentsAndLinkedResources = true,
				};
				// The description covers the subject, the sender, the priority, the HTML body, the
				// first In-Reply-To value and the attachment.
				List<string> result = RunListenerJob(GraphJob, command, message => Describe(message.GetBody<SelleZo.Sequence.Jobs.Listeners.Email.MailMessage>(), mail => string.Join(" | ", mail.Subject, mail.From.Single().ToString(),
					mail.Priority, mail.BodyHtml, mail.InReplyTo[0], mail.Attachments.Single().FileName + " " + Encoding.ASCII.GetString(mail.Attachments.Single().Content))));
				lock (server.Messages)
					result.Add("left on server: " + server.Messages.Count);
				AppDomain.CurrentDomain.SetData("result", result.ToArray());
			}
		}

		[Fact]
		public void GraphListenerHandsOnTheMailboxMessageAndDeletesItWhenAcknowledged()
		{
			// Binds to port 0 to get a free port and releases it, so the same number can go into
			// the base URL setting and the server.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			string[] result = RunInDomain(RunTheGraphListenerJob, "<add key=\"GraphApiBaseUrl\" value=\"http://127.0.0.1:" + port + "/v1.0\" />", port);

			// Here the correlation id keeps the angle brackets of internetMessageId and ends with
			// the Graph message id. The importance value low becomes Low, and In-Reply-To comes
			// from the internetMessageHeaders entries.
			Assert.Equal("<quote-7@partner.example>|AAMk-1 | Quote 7 | \"Li Wei\" <li@partner.example> | Low | <p>Please quote.</p> | <quote-6@example.com> | specs.txt specs",
				Assert.Single(result, r => r.Contains("|")));
			Assert.Contains("completed Succeeded ", result);
			Assert.Contains("left on server: 0", result);
		}

		static readonly Guid ImapJob = new Guid("8b7c6d5e-4f3a-4b2c-8d1e-f0a9b8c7d6e5");

		static void RunTheImapListenerJob()
		{
			using (var server = new ImapServer())
			{
				// This is the first message added, so it gets UID 101.
				server.Add("INBOX", Message);
				CredentialTableProvider.Credentials.Add(new[] { "Support mailbox", "support", "s3cret", null, null });
				// Move with a target folder makes the acknowledged message go to Done instead of
				// being deleted. The attachments flag is left unset.
				var command = new EmailListenerCommand
				{
					Protocol = EmailProtocol.Imap,
					EmailServer = "127.0.0.1",
					Port = server.Port,
					SslMode = SslMode.None,
					CredentialName = "Support mailbox",
					Folder = "INBOX",
					Action = EmailMessageInfo.Move,
					MoveTargetFolder = "Done",
				};
				List<string> result = RunListenerJob(ImapJob, command, message => Describe(message.GetBody<SelleZo.Sequence.Jobs.Listeners.Email.MailMessage>(),
					mail => mail.Subject + " | " + (mail.Attachments.Count == 0 ? "no attachments" : "attachments")));
				// Done exists only after a copy, so its count defaults to 0 when it is absent.
				lock (server.Folders)
					result.Add("inbox " + server.Folders["INBOX"].Count + ", done " + (server.Folders.ContainsKey("Done") ? server.Folders["Done"].Count : 0));
				AppDomain.CurrentDomain.SetData("result", result.ToArray());
			}
		}

		[Fact]
		public void ImapListenerHandsOnTheFolderMessageAndMovesItWhenAcknowledged()
		{
			string[] result = RunInDomain(RunTheImapListenerJob);

			// Attachments are left out unless the command asks for them.
			Assert.Equal("order-42@customer.example|1|101 | Order 42 – damaged | no attachments", Assert.Single(result, r => r.Contains("|")));
			Assert.Contains("completed Succeeded ", result);
			Assert.Contains("inbox 0, done 1", result);
		}

		/// <summary>
		/// Registers the Service Bus listener command with the host, which has no component for it.
		/// </summary>
		public sealed class ServiceBusCommandsComponentFactory : JobHostComponentFactory
		{
			/// <summary>
			/// Registers the listener command type with the host's handler factories before
			/// creating the base component.
			/// </summary>
			public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
			{
				context.HandlerFactories.RegisterCommand(typeof(SelleZo.Sequence.Jobs.AzureServiceBus.AzureServiceBusListenerCommand));
				return base.CreateComponent(context, config);
			}
		}

		static readonly Guid ServiceBusJob = new Guid("7a6b5c4d-3e2f-4a1b-9c8d-e7f6a5b4c3d2");

		static void RunTheServiceBusListenerJob()
		{
			const string connection = "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=RootManageSharedAccessKey;SharedAccessKey=c2VjcmV0";
			// The body is a stream owned by the message. Its id, label and Region property are
			// what the description reads back.
			var order = new Microsoft.ServiceBus.Messaging.BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes("Order 42 shipped")), true) { MessageId = "o-42", Label = "order" };
			order.Properties["Region"] = "north";
			// The queue path includes the job id, so this test's queue holds only the message sent
			// here.
			var queue = Microsoft.ServiceBus.Messaging.QueueClient.CreateFromConnectionString(connection, "orders-" + ServiceBusJob.ToString("N"));
			queue.Send(order);
			var command = new SelleZo.Sequence.Jobs.AzureServiceBus.AzureServiceBusListenerCommand
			{
				ConnectionString = connection,
				ClientType = SelleZo.Sequence.Jobs.AzureServiceBus.ClientType.QueueClient,
				EntityPath = "orders-" + ServiceBusJob.ToString("N"),
			};
			// A four-second time limit stops the run, since the queue listener keeps running until
			// its time limit ends it.
			List<string> result = RunListenerJob(ServiceBusJob, command, message =>
			{
				var brokered = message.GetBody<Microsoft.ServiceBus.Messaging.BrokeredMessage>();
				using (var reader = new StreamReader(brokered.GetBody<Stream>()))
					return string.Join(" | ", message.Id, brokered.Label, message.Properties["Region"], reader.ReadToEnd());
			}, 4);
			// An empty receive within 200 ms counts as 0, meaning the listener took the message
			// off the queue.
			result.Add("left on queue: " + (queue.Receive(TimeSpan.FromMilliseconds(200)) == null ? 0 : 1));
			AppDomain.CurrentDomain.SetData("result", result.ToArray());
		}

		[Fact]
		public void ServiceBusListenerHandsOnAQueuedMessageUntilItsRunIsStopped()
		{
			string[] result = RunInDomain(RunTheServiceBusListenerJob);

			// The correlation id equals the message id, o-42, which is why that id appears twice.
			Assert.Equal("o-42 | o-42 | order | north | Order 42 shipped", Assert.Single(result, r => r.Contains("|")));
			Assert.Single(result, r => r.StartsWith("completed"));
			Assert.Contains("left on queue: 0", result);
		}

		/// <summary>
		/// The e-mail listener job's designer view with its form filled in, on a jobs designer page whose host finds
		/// every account and folder there; the messages the view shows are kept.
		/// </summary>
		sealed class DesignerView : SelleZo.Sequence.Jobs.Listeners.Email.Design.Web.UI.EmailListenerCommandDesignerView
		{
			/// <summary>
			/// Sets every control the base view uses. A list built with one item has that item
			/// selected, and Move is the selected action. The port box stays empty.
			/// </summary>
			public DesignerView(string protocol, string folder, string targetFolder)
			{
				EmailProtocolDropDownList = new System.Web.UI.WebControls.DropDownList { Items = { protocol } };
				SslModeDropDownList = new System.Web.UI.WebControls.DropDownList { Items = { "None" } };
				EmailServerTextBox = new System.Web.UI.WebControls.TextBox { Text = "127.0.0.1" };
				PortTextBox = new SelleZo.Sequence.Forms.Web.UI.Controls.NumericTextBox();
				CredentialNameTextBox = new System.Web.UI.WebControls.TextBox { Text = "Support mailbox" };
				FolderTextBox = new System.Web.UI.WebControls.TextBox { Text = folder };
				MoveTargetFolderTextBox = new System.Web.UI.WebControls.TextBox { Text = targetFolder };
				SmtpAddressTextBox = new System.Web.UI.WebControls.TextBox();
				EmailServerPanel = new System.Web.UI.WebControls.Panel();
				CredentialPanel = new System.Web.UI.WebControls.Panel();
				SMTPAddressPanel = new System.Web.UI.WebControls.Panel();
				ActionAndFolderDiv = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
				DownloadAttachmentsCheckBoxPanel = new System.Web.UI.WebControls.Panel();
				SaveMailAsAttachmentCheckBoxPanel = new System.Web.UI.WebControls.Panel();
				TestCommandButtonPanel = new System.Web.UI.WebControls.Panel();
				ActionRadioButonList = new System.Web.UI.WebControls.RadioButtonList { Items = { "Delete", new System.Web.UI.WebControls.ListItem("Move") { Selected = true } } };
				MoveTargetFolderRequiredFieldValidator = new System.Web.UI.WebControls.RequiredFieldValidator();
			}

			/// <summary>
			/// Runs the view's connection test handler, as the validate button's click would.
			/// </summary>
			public void Test()
			{
				btnValidate_Click(this, EventArgs.Empty);
			}

			/// <summary>The protocol picked in the list, as its postback on a change does.</summary>
			public void Pick(string protocol)
			{
				// Adds the protocol first so it can be selected, then runs the change handler the
				// postback would run.
				EmailProtocolDropDownList.Items.Add(protocol);
				EmailProtocolDropDownList.SelectedValue = protocol;
				OnEmailProtocolDropDownListSelectedIndexChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Answers the two services the view asks for and returns null for any other, and collects
		/// every message or error the view shows.
		/// </summary>
		sealed class DesignerPage : System.Web.UI.Page, IServiceProviderEx, SelleZo.Sequence.Design.Web.IUIService
		{
			internal readonly List<string> Messages = new List<string>();
			readonly JobHost host = new JobHost();

			public T GetService<T>() { return (T)GetService(typeof(T)); }

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(SelleZo.Sequence.Jobs.Design.Services.IDesigntimeJobHostManagementService)) return host;
				if (serviceType == typeof(SelleZo.Sequence.Design.Web.IUIService)) return this;
				return null;
			}

			public void ShowMessage(string message) { Messages.Add(message); }
			public void ShowError(string message) { Messages.Add(message); }
			public void ShowError(Exception ex) { Messages.Add(ex.Message); }
			public void ShowError(Exception ex, string message) { Messages.Add(message); }
			public void RedirectToAccessDeniedPage() { }
		}

		/// <summary>
		/// Only GetComponent works; it returns the Accounts component when that is the type asked
		/// for and null for any other. Every management call throws.
		/// </summary>
		sealed class JobHost : SelleZo.Sequence.Jobs.Design.Services.IDesigntimeJobHostManagementService
		{
			readonly Accounts accounts = new Accounts();

			public SelleZo.Sequence.Jobs.Design.JobHostContext Host { get { return null; } }
			public T GetComponent<T>() where T : SelleZo.Sequence.Jobs.Design.JobHostComponent { return accounts as T; }
			public SelleZo.Sequence.Jobs.Management.JobManagementServiceClient CreateJobManagementService(string jobHostId) { throw new NotSupportedException(); }
			public SelleZo.Sequence.Jobs.Management.JobManagementServiceClient CreateJobManagementServiceByName(string jobHostName) { throw new NotSupportedException(); }
			public void EnableJob(Guid jobId) { throw new NotSupportedException(); }
			public void DisableJob(Guid jobId) { throw new NotSupportedException(); }
			public void AddJobDefinition(JobDefinition jobDefinition) { throw new NotSupportedException(); }
			public void DeleteJobDefinition(Guid jobId) { throw new NotSupportedException(); }
			public JobDefinition GetJobDefinition(Guid jobId) { throw new NotSupportedException(); }
			public JobDefinition GetJobDefinition(string name) { throw new NotSupportedException(); }
			public IList<JobDefinition> GetJobDefinitions() { throw new NotSupportedException(); }
			public IList<JobDefinition> GetJobDefinitions(string jobHostName) { throw new NotSupportedException(); }
			public void UpdateJobDefinition(JobDefinition jobDefinition) { throw new NotSupportedException(); }
		}

		/// <summary>
		/// The host's e-mail component, whose account service signs in to any account and finds any folder, save that a
		/// POP3 account has no folders to look for, as with the POP3 account service.
		/// </summary>
		sealed class Accounts : SelleZo.Sequence.Jobs.Listeners.Email.Design.EmailListenerJobHostComponent,
			SelleZo.Sequence.Jobs.Listeners.Email.Design.Services.IEmailAccountManagementServiceProviderFactory,
			SelleZo.Sequence.Jobs.Listeners.Email.Design.Services.IEmailAccountManagementService
		{
			/// <summary>
			/// Replaces the account service factory in the component's container with this
			/// instance, so the view's lookups end at this stub.
			/// </summary>
			public Accounts()
				: base(new SelleZo.Sequence.Jobs.Design.JobHostContext(null))
			{
				ServiceContainer.RemoveService(typeof(SelleZo.Sequence.Jobs.Listeners.Email.Design.Services.IEmailAccountManagementServiceProviderFactory));
				ServiceContainer.AddService(typeof(SelleZo.Sequence.Jobs.Listeners.Email.Design.Services.IEmailAccountManagementServiceProviderFactory), this);
			}

			/// <summary>
			/// The protocol of the most recent service request, which FolderExists checks.
			/// </summary>
			EmailProtocol protocol;

			public SelleZo.Sequence.Jobs.Listeners.Email.Design.Services.IEmailAccountManagementService GetEmailAccountManagementService(EmailProtocol protocol, string credentialName, string emailServer, int port, SslMode sslMode, string smtpAddress) { this.protocol = protocol; return this; }
			public bool Validate() { return true; }
			/// <summary>
			/// Throws for POP3, so a passing POP3 test shows that no folder was looked up.
			/// </summary>
			public bool FolderExists(string folderPath) { if (protocol == EmailProtocol.Pop3) throw new NotImplementedException(); return true; }
		}

		[Fact]
		public void DesignersConnectionTestReportsSuccessWhenTheAccountAndItsFoldersAreThere()
		{
			var page = new DesignerPage();
			var view = new DesignerView("Imap", "INBOX", "Done") { Page = page };
			// Validates the page before the click handler runs, as a postback would.
			page.Validate();

			view.Test();

			// Success is reported as a single message, with no errors before it.
			Assert.Equal(new[] { "Connected to email account successfully." }, page.Messages);
		}

		/// <summary>An IMAP job moving its mail to "Done", switched to POP3, which has no folders, passes the test.</summary>
		[Fact]
		public void DesignersConnectionTestOfAJobSwitchedToPop3LooksForNoMoveTargetFolder()
		{
			var page = new DesignerPage();
			var view = new DesignerView("Imap", "INBOX", "Done") { Page = page };
			// Switches to POP3 before the test runs, while the move target folder "Done" is still
			// filled in.
			view.Pick("Pop3");
			page.Validate();

			view.Test();

			// The same single success message shows that the switch dropped the folder checks,
			// since FolderExists would have thrown for POP3.
			Assert.Equal(new[] { "Connected to email account successfully." }, page.Messages);
		}
	}
}
