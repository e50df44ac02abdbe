using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Flowtime.Services.Messages;
using SelleZo.Sequence.Flowtime.Services.Views.Messages;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime.Web.UI.UserControls;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI.Views;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The runtime portal's site (the repository's sites/Portal) in a temporary folder, hosted in an
	/// ASP.NET application domain as XspLite hosts it, on the site's own web.config with the settings of its start on
	/// the system database's stand-in (stubs/SystemDatabase/Portal.config: the users alice/secret and bob/pw, their
	/// sessions, the messages), with the tests' activity types and the tests' handler of the inbox grid's two-parameter
	/// call to the messages service.
	/// </summary>
	public sealed class PortalSite : IDisposable
	{
		readonly string site;

		public PortalSite()
		{
			site = TestSites.Copy("Portal");

			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity), typeof(ViewServicesTests.ReviewActivity), typeof(RecipientsTables.MessageStep));

			// The portal's settings on the system database's stand-in (stubs/SystemDatabase/Portal.config, as its start
			// lays them), the tests' activity types added to its definition store.
			List<XElement> providers = XElement.Load(Path.Combine(TestSites.Repository(), "stubs", "SystemDatabase", "Portal.config"))
				.Element("sequence.engine").Element("persistence").Element("providers").Elements().ToList();
			providers.Single(p => ((string)p.Attribute("type")).StartsWith("SystemDatabase.MemoryDefinitionDataProvider,")).SetAttributeValue("activityTypes", activityTypes);
			TestSites.Configure(site, "", string.Concat(providers),
				change: config => config.Element("system.web").Element("httpModules").Add(XElement.Parse("<add name=\"ColumnValuesCall\" type=\"" + typeof(PortalMessagesServiceCall).AssemblyQualifiedName + "\" />")));

			// The folder ends with a separator, as a web server gives it, so the site's relative folders resolve inside it.
			Probe = (PortalProbe)ApplicationHost.CreateApplicationHost(typeof(PortalProbe), "/", site + Path.DirectorySeparatorChar);
		}

		public PortalProbe Probe { get; private set; }

		/// <summary>
		/// Sends a request as a browser would, with the cookie given ("name=value"); a form body is
		/// form-encoded, another body JSON.
		/// </summary>
		public Exchange Send(string verb, string pathAndQuery, string form, string cookie)
		{
			var exchange = TestSites.Request(verb, pathAndQuery);
			if (cookie != null)
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Cookie", cookie));
			if (form != null)
			{
				exchange.RequestBody = Encoding.UTF8.GetBytes(form);
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Type", form.StartsWith("{") ? "application/json" : "application/x-www-form-urlencoded"));
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Length", exchange.RequestBody.Length.ToString()));
			}
			return Probe.Send(exchange);
		}

		public static string Header(Exchange exchange, string name)
		{
			return exchange.ResponseHeaders.Where(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value).FirstOrDefault();
		}

		/// <summary>
		/// The session cookie an answer sets, as the browser sends it back ("SQSession=id"), and
		/// whether it expires it; null when the answer sets none.
		/// </summary>
		public static string SessionCookie(Exchange exchange, out bool expired)
		{
			string cookie = exchange.ResponseHeaders.Where(h => string.Equals(h.Key, "Set-Cookie", StringComparison.OrdinalIgnoreCase) && h.Value.StartsWith("SQSession="))
				.Select(h => h.Value).FirstOrDefault();
			Match expires = Regex.Match(cookie ?? "", "expires=([^;]+)", RegexOptions.IgnoreCase);
			expired = expires.Success && DateTime.Parse(expires.Groups[1].Value).ToUniversalTime() < DateTime.UtcNow;
			return cookie != null ? cookie.Split(';')[0] : null;
		}

		/// <summary>
		/// A postback of a page as its form rendered it (its hidden state fields), with the fields given.
		/// </summary>
		public static string PostBack(Exchange page, params string[] fields)
		{
			return TestSites.PostBack(TestSites.Body(page), fields);
		}

		/// <summary>
		/// The domain stays: its .svc files opened WCF hosts (see <see cref="FlowtimePortalDomain.Dispose"/>).
		/// </summary>
		public void Dispose()
		{
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// Answers the portal's inbox grid's call for a column's values as WCF's dispatcher would
	/// answer it from the messages service (POST _vti_bin/flowtime/MessagesService.svc/GetColumnValues,
	/// {"columnName":…,"request":{…}}), inside the request. Only this call: it has two wrapped
	/// parameters, and Mono's web formatter reads only the first, so the service never gets it;
	/// every other call goes to the site's .svc file.
	/// </summary>
	public sealed class PortalMessagesServiceCall : IHttpHandler, IHttpModule
	{
		[DataContract(Namespace = "")]
		sealed class ColumnValuesCall
		{
			[DataMember(Name = "columnName")]
			public string ColumnName { get; set; }

			[DataMember(Name = "request")]
			public MessagesViewRequest Request { get; set; }
		}

		public bool IsReusable
		{
			get { return false; }
		}

		public void Init(HttpApplication application)
		{
			// Mono takes the handler a module sets before the request's handler runs.
			application.PostMapRequestHandler += (sender, e) =>
			{
				HttpContext context = application.Context;
				if (context.Request.FilePath.EndsWith("/MessagesService.svc") && context.Request.PathInfo == "/GetColumnValues")
					context.Handler = new PortalMessagesServiceCall();
			};
		}

		public void Dispose() { }

		public void ProcessRequest(HttpContext context)
		{
			var call = (ColumnValuesCall)new DataContractJsonSerializer(typeof(ColumnValuesCall)).ReadObject(context.Request.InputStream);
			List<object> values = new UserMessagesService().GetColumnValues(call.ColumnName, call.Request);

			context.Response.ContentType = "application/json";
			new DataContractJsonSerializer(typeof(List<object>), new[] { typeof(string) }).WriteObject(context.Response.OutputStream, values);
		}
	}

	/// <summary>
	/// Runs inside <see cref="PortalSite"/>'s domain: passes requests to ASP.NET as XspLite does,
	/// and reaches the engine the web module started, as a user of the organisation store.
	/// </summary>
	public sealed class PortalProbe : SiteProbe
	{
		public PortalProbe()
		{
			RecipientsTables.Add();
		}

		static T As<T>(int userId, bool unrestricted, Func<IWorkflowEngine, T> action)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
			try
			{
				IUserInfo user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
				using (SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), unrestricted))
				{
					return action(engine);
				}
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		/// <summary>
		/// Saves a process (Start, a waiting step, End) as a designer does and lets the users
		/// given start it; returns its workflow's id.
		/// </summary>
		public Guid AddProcess(string name, params int[] starters)
		{
			return AddProcess(name, new WaitActivity { Name = "Review" }, starters);
		}

		/// <summary>
		/// Alice starts a process whose step sends a message and waits, its recipient picker with the default lists, or
		/// with the list of all departments alone; returns the query of the waiting step, as the runtime's recipient
		/// picker is opened with it.
		/// </summary>
		public string StartMessageProcess(bool departments)
		{
			var step = new RecipientsTables.MessageStep { Name = "Notify" };
			if (departments)
			{
				step.Message.RecipientPicker.UseDefault = false;
				step.Message.RecipientPicker.RecipientPickerLists.Add(new AllDepartmentsRecipientPickerList { Name = "Departments" });
			}
			Guid workflowId = AddProcess("Order notice", step, new[] { 7 });
			return As(7, true, engine =>
			{
				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				WorkflowInstance instance = execution.GetWorkflowInstance(execution.StartWorkflow(workflowId).Id);
				return "activityInstanceId=" + instance.ActivityInstances.Single(a => a.Activity is RecipientsTables.MessageStep).Id + "&workflowInstanceId=" + instance.Id;
			});
		}

		/// <summary>
		/// As <see cref="AddProcess(string, int[])"/>, with a step that sends messages and waits.
		/// </summary>
		public Guid AddTaskProcess(string name, int starter)
		{
			return AddProcess(name, new ViewServicesTests.ReviewActivity { Name = "Review" }, new[] { starter });
		}

		static Guid AddProcess(string name, Activity step, int[] starters)
		{
			return As(7, true, engine =>
			{
				Workflow workflow = TestWorkflows.Flow(name, step);
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

				foreach (int starter in starters)
					engine.GetServiceWithCheck<IAuthorizationService>().AddWorkflowPermission(
						new Permission(workflow.Id, starter, null, ActivityPermissionAccess.Resubmit, Guid.Empty, ProcessRole.None, false, CascadeType.None, false));
				return workflow.Id;
			});
		}

		/// <summary>
		/// Alice starts a process of her own ("Order review"), whose waiting step sends the user a task.
		/// </summary>
		public void SendTask(int userId, string subject)
		{
			Guid workflowId = AddTaskProcess("Order review", 7);
			As(7, true, engine =>
			{
				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				WorkflowInstance instance = execution.GetWorkflowInstance(execution.StartWorkflow(workflowId).Id);
				ActivityInstance waiting = instance.ActivityInstances.Single(a => a.Activity is ViewServicesTests.ReviewActivity);
				return new Task { Subject = SqExpression.String(subject) }.CreateMessageInstance(instance, waiting,
					new RecipientCreationResult(userId, "", Guid.Empty, 0, EscalationLevel.NotSet, 0, Guid.Empty, TimeZoneInfo.Utc, 7, 7, MessageSource.User)).Id;
			});
		}

		/// <summary>
		/// Moves the kept session of the cookie ("SQSession=id") in the store, as time would: it
		/// began the minutes given ago and ends the minutes given from now; returns when the store
		/// has it end then.
		/// </summary>
		public DateTime AgeSession(string cookie, int beganMinutesAgo, int endsInMinutes)
		{
			var sessions = WorkflowEngineHttpModule.Engine.GetDataProvider<ISessionAuthenticationDataProvider>();
			// The application id the authentication service keeps this site's sessions under.
			string id = cookie.Substring(cookie.IndexOf('=') + 1), application = AppDomain.CurrentDomain.BaseDirectory;
			SessionAuthenticationTokenData session = sessions.GetAuthenticationToken(id, application);
			session.ValidFrom = DateTime.UtcNow.AddMinutes(-beganMinutesAgo);
			session.ValidTo = DateTime.UtcNow.AddMinutes(endsInMinutes);
			sessions.UpdateAuthenticationToken(session);
			return sessions.GetAuthenticationToken(id, application).ValidTo;
		}

		public DateTime SessionEnd(string cookie)
		{
			return WorkflowEngineHttpModule.Engine.GetDataProvider<ISessionAuthenticationDataProvider>().GetAuthenticationToken(cookie.Substring(cookie.IndexOf('=') + 1), AppDomain.CurrentDomain.BaseDirectory).ValidTo;
		}

		static List<string> Rows(ObjectDataReader reader, params string[] fields)
		{
			using (reader)
				return reader.Cast<ObjectDataRecord>().Select(r => string.Join(" ", fields.Select(f => Convert.ToString(r[f])))).ToList();
		}

		/// <summary>
		/// The portal's process list as the user sees it: "name" a row.
		/// </summary>
		public string[] StartableProcesses(int userId)
		{
			return As(userId, false, engine =>
			{
				var view = engine.GetServiceWithCheck<IWorkflowTemplatesViewService>();
				return Rows(view.GetView(view.CreateViewSettings()), "WorkflowName").ToArray();
			});
		}

		/// <summary>
		/// The user's instances in the state given: "id name status" a row.
		/// </summary>
		public string[] Instances(int userId, WorkflowInstanceViewStatus state)
		{
			return As(userId, false, engine =>
			{
				var view = engine.GetServiceWithCheck<IWorkflowInstancesViewService>();
				var settings = (WorkflowInstancesViewSettings)view.CreateViewSettings();
				settings.WorkflowInstanceState = state;
				return Rows(view.GetView(settings), "WorkflowInstanceId", "WorkflowName", "Status").ToArray();
			});
		}

		/// <summary>
		/// Alice starts the process; its waiting step sends bob a task, which bob completes.
		/// Returns the instance's id.
		/// </summary>
		public long RunTask(Guid workflowId)
		{
			long taskId = 0;
			long id = As(7, true, engine =>
			{
				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				WorkflowInstance instance = execution.GetWorkflowInstance(execution.StartWorkflow(workflowId).Id);
				ActivityInstance waiting = instance.ActivityInstances.Single(a => a.Activity is ViewServicesTests.ReviewActivity);
				taskId = new Task { Subject = SqExpression.String("Review") }.CreateMessageInstance(instance, waiting,
					new RecipientCreationResult(8, "", Guid.Empty, 0, EscalationLevel.NotSet, 0, Guid.Empty, TimeZoneInfo.Utc, 7, 7, MessageSource.User)).Id;
				return instance.Id;
			});
			As(8, true, engine =>
			{
				engine.GetServiceWithCheck<IMessagingService>().GetMessageInstance<TaskInstance>(taskId).Complete();
				return 0;
			});
			return id;
		}

		/// <summary>
		/// A page of the site holding the portal's log control for a workflow instance.
		/// </summary>
		sealed class LogPage : Page
		{
			readonly long workflowInstanceId;

			public LogPage(long workflowInstanceId)
			{
				this.workflowInstanceId = workflowInstanceId;
				AppRelativeVirtualPath = "~/Log.aspx";
			}

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				var form = new HtmlForm();
				Controls.Add(form);
				var log = (LogControl)LoadControl("~/UserControls/LogControl.ascx");
				log.WorkflowInstanceId = workflowInstanceId;
				form.Controls.Add(log);
			}
		}

		/// <summary>
		/// The log control's page for the instance, processed as the user: "user: action" a row.
		/// </summary>
		public string[] Log(int userId, long workflowInstanceId)
		{
			var output = new StringWriter();
			var context = new HttpContext(new SimpleWorkerRequest("Log.aspx", "", output));
			HttpContext.Current = context;
			try
			{
				IUserInfo user = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
				using (SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), false))
				{
					((IHttpHandler)new LogPage(workflowInstanceId)).ProcessRequest(context);
					context.Response.Flush();
				}
			}
			finally
			{
				HttpContext.Current = null;
			}
			return Regex.Matches(output.ToString(), "class=\"sqpwUserCell\">([^<]*)</span>.*?<a[^>]*>([^<]*)</a>", RegexOptions.Singleline).Cast<Match>()
				.Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value) + ": " + HttpUtility.HtmlDecode(m.Groups[2].Value)).ToArray();
		}

		/// <summary>
		/// The explorer's process wall of the instance: "action executor" a row.
		/// </summary>
		public string[] ProcessWall(long workflowInstanceId)
		{
			return As(7, true, engine =>
			{
				WorkflowInstance instance = engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
				return Rows(new ProcessWallViewModel(null, instance, null).GetProcessWallData(workflowInstanceId), "ActionKey", "ActionExecutorId").ToArray();
			});
		}

		/// <summary>
		/// Runs the instance's waiting step again with input, as the user, which completes it.
		/// </summary>
		public void Resume(int userId, long workflowInstanceId)
		{
			As(userId, false, engine =>
			{
				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				ActivityInstance waiting = execution.GetWorkflowInstance(workflowInstanceId).ActivityInstances.Single(a => a.Activity is WaitActivity);
				execution.ExecuteActivity(ActivityExecutionContext.Create(waiting, "done"), true);
				return 0;
			});
		}

		/// <summary>
		/// A form's rows as a data source that reads them through the data model tests' table executor
		/// (one row: fldId 7, fldCustomer "ACME", fldAmount 250).
		/// </summary>
		sealed class RecordedFormDataSource : FormDataSource
		{
			readonly DbTableDataSourceDefinition table = new DataModelTests.RecordedTable { Name = "Orders", TableName = "tblOrders" };
			readonly Form form;

			public RecordedFormDataSource(Form form) { this.form = form; }

			public override FormDataView GetFormDataView(FormDataSourceSelectArguments arguments) { return CreateView(form, table, arguments ?? new FormDataSourceSelectArguments(1, 0)); }
			public override FormDataView GetSubformDataView(SubformField subform, FormDataSourceSelectArguments arguments) { throw new NotSupportedException(); }
			public override void Update(FormDataSourceUpdateArguments arguments) { throw new NotSupportedException(); }
			protected override DataKey GetDataKey(Form form, DbTableDataSourceDefinition ds) { return null; }
		}

		/// <summary>A request of the site as a browser sends it (with its user agent).</summary>
		sealed class BrowserRequest : SimpleWorkerRequest
		{
			public BrowserRequest(string page, TextWriter output) : base(page, "", output) { }

			public override string GetKnownRequestHeader(int index)
			{
				return index == HeaderUserAgent ? "Mozilla/5.0" : base.GetKnownRequestHeader(index);
			}
		}

		sealed class FullAccessFormViewModel : FormViewModel
		{
			public FullAccessFormViewModel(IFormUIView view) : base(view) { }

			public override FormPermissionAccess PermissionAccess { get { return FormPermissionAccess.FullControl; } }
		}

		/// <summary>
		/// An HTML-view form of a form step (customer and amount fields) rendered through 031's FormView
		/// in a page of the site, with the site's style sheet for a single or a multiple form.
		/// </summary>
		public string RenderForm(bool multiple)
		{
			var form = new Form { IsMultiple = multiple };
			form.Fields.Add(new TextBoxField { Name = "Customer", DbFieldName = "fldCustomer" });
			form.Fields.Add(new TextBoxField { Name = "Amount", DbFieldName = "fldAmount" });
			if (multiple)
				form.Style.Xslt = "AddFormContinous.xslt";
			var activity = new FormActivity { Name = "Order" };
			ActivityInstance instance = FormsRuntimeTests.NewInstance(activity, 5, ActivityInstanceStatus.Pending);
			typeof(WorkflowInstance).GetField("metadata", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(instance.WorkflowInstance,
				new SelleZo.Sequence.Data.WorkflowInstanceMetadata { Id = 11, Status = WorkflowInstanceStatus.Idle });
			activity.Workflow.Forms.Add(form);
			activity.FormRef = new FormReference(form.Id);

			var view = new FormView();
			view.DataContext = new FullAccessFormViewModel(view) { ActivityInstance = instance };
			view.DataBinding += (sender, e) => view.Data = new RecordedFormDataSource(form).GetFormDataView();
			var output = new StringWriter();
			HttpContext.Current = new HttpContext(new BrowserRequest("Form.aspx", output));
			var user = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice" };
			try
			{
				using (SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), false))
					new ClientWebUITests.HostPage(view, null).ProcessRequest(HttpContext.Current);
				HttpContext.Current.Response.Flush();
				return output.ToString();
			}
			catch (HttpException ex)
			{
				// ASP.NET's exceptions don't cross back to the test's domain; their text does.
				throw new InvalidOperationException(ex.ToString());
			}
			finally
			{
				HttpContext.Current = null;
			}
		}
	}

	public class PortalTests : IClassFixture<PortalSite>
	{
		internal const string WrongCredentials = "Your Username or Password are wrong, please retype your username\\password and try again or contact your system administrator if the problem persist";

		readonly PortalSite site;

		public PortalTests(PortalSite site)
		{
			this.site = site;
		}

		Exchange SignIn(string user, string password)
		{
			Exchange page = site.Send("GET", "/_layouts/FormLogin.aspx", null, null);
			Assert.True(page.Status == 200, TestSites.Body(page));
			return site.Send("POST", "/_layouts/FormLogin.aspx", PortalSite.PostBack(page, "UserName=" + user, "Password=" + password, "txtUserGMT=", "SignInButton=Sign+in"), null);
		}

		/// <summary>
		/// Signs alice in through the sign-in page; returns the session cookie it sets.
		/// </summary>
		string Alice()
		{
			bool expired;
			string cookie = PortalSite.SessionCookie(SignIn("alice", "secret"), out expired);
			Assert.False(cookie == null || expired, cookie);
			return cookie;
		}

		/// <summary>
		/// The user's inbox, as the portal's inbox grid asks its messages service.
		/// </summary>
		Exchange Inbox(string cookie)
		{
			return site.Send("POST", "/_vti_bin/flowtime/MessagesService.svc/GetData", "{\"request\":{\"PageNum\":1,\"PageSize\":25}}", cookie);
		}

		/// <summary>
		/// The subjects of the user's inbox, as the inbox grid's filter asks them (the tests' handler answers).
		/// </summary>
		Exchange Subjects(string cookie)
		{
			return site.Send("POST", "/_vti_bin/flowtime/MessagesService.svc/GetColumnValues", "{\"columnName\":\"Subject\",\"request\":{\"PageNum\":1,\"PageSize\":25}}", cookie);
		}

		[Fact]
		public void SignInPageRefusesAWrongPassword()
		{
			Exchange answer = SignIn("alice", "wrong");

			Assert.True(answer.Status == 200, TestSites.Body(answer));
			Assert.True(TestSites.Body(answer).Contains(WrongCredentials), TestSites.Body(answer));
		}

		[Fact]
		public void SignInPageLetsTheUserInForTheNextRequestsWhichListTheUsersInbox()
		{
			Exchange answer = SignIn("alice", "secret");
			Assert.True(answer.Status == 302, TestSites.Body(answer));
			Assert.Equal("/_layouts/RunTime.aspx", PortalSite.Header(answer, "Location"));
			bool expired;
			string cookie = PortalSite.SessionCookie(answer, out expired);
			// The site's first request started the engine the messages are sent through.
			site.Probe.SendTask(7, "Review order 42");
			site.Probe.SendTask(8, "Pay invoice 7");

			Exchange inbox = Inbox(cookie);

			Assert.True(inbox.Status == 200, TestSites.Body(inbox));
			Assert.Matches("\"CurrentRows\":1,\"Items\":\\[\\{\"Id\":\\d+,\"Subject\":\"Review order 42\"\\}\\],\"TotalRows\":1\\}$", TestSites.Body(inbox));
			Assert.Equal("[\"Review order 42\"]", TestSites.Body(Subjects(cookie)));
		}

		[Fact]
		public void ThePortalsPagesAnswerInsideTheSitesMasterPageWithItsMenu()
		{
			string cookie = Alice();

			foreach (string page in new[] { "/Default.aspx", "/MyTasks.aspx", "/Inbox.aspx", "/Delegations.aspx", "/Workflows.aspx" })
			{
				Exchange answer = site.Send("GET", page, null, cookie);
				Assert.True(answer.Status == 200, page + ": " + TestSites.Body(answer));
				Assert.Contains("id=\"ctl00_portal\"", TestSites.Body(answer));
				Assert.Contains("<a href=\"/MyTasks.aspx\" target=\"_self\">My tasks</a>", TestSites.Body(answer));
			}
		}

		[Fact]
		public void MessagesServiceAnswersAnOperationItDoesNotHaveWith404()
		{
			Exchange answer = site.Send("POST", "/_vti_bin/flowtime/MessagesService.svc/GetMessages", "{}", Alice());

			Assert.True(answer.Status == 404, TestSites.Body(answer));
		}

		[Fact]
		public void LogOffEndsTheSessionSoItsCookieIsAnonymousAgain()
		{
			string cookie = Alice();

			Exchange logoff = site.Send("GET", "/Logoff.aspx", null, cookie);

			Assert.True(logoff.Status == 200, TestSites.Body(logoff));
			Assert.Contains(">You have been logged off.<", TestSites.Body(logoff));
			bool expired;
			Assert.Equal("SQSession=", PortalSite.SessionCookie(logoff, out expired));
			Assert.True(expired);
			Exchange again = site.Send("GET", "/_layouts/RunTime.aspx", null, cookie);
			Assert.True(again.Status == 302, TestSites.Body(again));
			Assert.Equal("/_layouts/FormLogin.aspx", PortalSite.Header(again, "Location"));
		}

		[Fact]
		public void ASessionPastHalfItsTimeIsRenewedAndOnePastItsTimeIsRefused()
		{
			string cookie = Alice();
			site.Probe.AgeSession(cookie, 15, 5);

			Assert.Equal(200, site.Send("GET", "/_layouts/RunTime.aspx", null, cookie).Status);
			Assert.True(site.Probe.SessionEnd(cookie) > DateTime.UtcNow.AddMinutes(15));

			site.Probe.AgeSession(cookie, 25, -1);
			Exchange refused = site.Send("GET", "/_layouts/RunTime.aspx", null, cookie);

			Assert.True(refused.Status == 302, TestSites.Body(refused));
			Assert.Equal("/_layouts/FormLogin.aspx", PortalSite.Header(refused, "Location"));
			bool expired;
			Assert.Equal("SQSession=", PortalSite.SessionCookie(refused, out expired));
			Assert.True(expired);
		}

		[Fact]
		public void RunTimeStartsAProcessTheUserMayStartWhichShowsAsTheUsersInstance()
		{
			Guid leave = site.Probe.AddProcess("Leave request", 7);
			site.Probe.AddProcess("Payroll run", 8);

			Assert.Contains("Leave request", site.Probe.StartableProcesses(7));
			Assert.DoesNotContain("Payroll run", site.Probe.StartableProcesses(7));

			string alice = Alice();
			Exchange answer = site.Send("GET", "/_layouts/RunTime.aspx?workflowId=" + leave, null, alice);

			Assert.True(answer.Status == 302, TestSites.Body(answer));
			Match started = Regex.Match(PortalSite.Header(answer, "Location"), "^/_layouts/RunTime.aspx\\?workflowInstanceId=(\\d+)$");
			Assert.True(started.Success, PortalSite.Header(answer, "Location"));
			Assert.Contains(started.Groups[1].Value + " Leave request Idle", site.Probe.Instances(7, WorkflowInstanceViewStatus.Open));
			Exchange instance = site.Send("GET", PortalSite.Header(answer, "Location"), null, alice);
			Assert.True(instance.Status == 200, TestSites.Body(instance));
			Assert.Contains("class=\"weSideBarTitle\">Leave request<", TestSites.Body(instance));
			Assert.Empty(site.Probe.Instances(8, WorkflowInstanceViewStatus.All));
		}

		[Fact]
		public void RunTimeRefusesToStartAProcessTheUserMayNotStart()
		{
			Guid payroll = site.Probe.AddProcess("Payroll close", 8);

			Exchange answer = site.Send("GET", "/_layouts/RunTime.aspx?workflowId=" + payroll, null, Alice());

			Assert.True(answer.Status == 500, TestSites.Body(answer));
			Assert.Contains("UnauthorizedAccessException", TestSites.Body(answer));
			Assert.DoesNotContain(site.Probe.Instances(7, WorkflowInstanceViewStatus.All), row => row.Contains("Payroll close"));
		}

		[Fact]
		public void RunTimeSendsARequestWithoutAUserToTheSignInPage()
		{
			Exchange answer = site.Send("GET", "/_layouts/RunTime.aspx", null, null);

			Assert.True(answer.Status == 302, TestSites.Body(answer));
			Assert.Equal("/_layouts/FormLogin.aspx", PortalSite.Header(answer, "Location"));
		}

		[Fact]
		public void APageWhoseQueryNamesTheSignInPageStillSendsARequestWithoutAUserToIt()
		{
			Exchange answer = site.Send("GET", "/Inbox.aspx?from=/_layouts/FormLogin.aspx", null, null);

			Assert.True(answer.Status == 302, TestSites.Body(answer));
			Assert.Equal("/_layouts/FormLogin.aspx", PortalSite.Header(answer, "Location"));
		}

		[Fact]
		public void LogControlAndProcessWallShowTheInstancesActionsInOrderWithWhoDidThem()
		{
			Guid review = site.Probe.AddTaskProcess("Invoice review", 7);
			long id = site.Probe.RunTask(review);

			Assert.Equal(new[] { "Alice Lee: started Invoice review", "Alice Lee: sent the task of Review to Bob Ray", "Bob Ray: completed the task of Review" },
				site.Probe.Log(7, id));
			Assert.Equal(new[] { "WorkflowInstanceStarted 7", "TaskSent 7", "TaskCompleted 8" }, site.Probe.ProcessWall(id));
		}

		[Fact]
		public void ACompletedInstanceLeavesTheUsersOpenInstancesForTheClosedOnes()
		{
			Guid trip = site.Probe.AddProcess("Trip approval", 7);
			string location = PortalSite.Header(site.Send("GET", "/_layouts/RunTime.aspx?workflowId=" + trip, null, Alice()), "Location");
			long id = long.Parse(location.Substring(location.IndexOf('=') + 1));

			site.Probe.Resume(7, id);

			Assert.DoesNotContain(id + " Trip approval Idle", site.Probe.Instances(7, WorkflowInstanceViewStatus.Open));
			Assert.Contains(id + " Trip approval Completed", site.Probe.Instances(7, WorkflowInstanceViewStatus.Close));
		}

		[Fact]
		public void FormViewRendersAFormStepsFieldsAndValuesWithTheSitesStyleSheets()
		{
			string single = site.Probe.RenderForm(false);
			Assert.Contains("class=\"formViewContainer\"", single);
			Assert.Matches("<input type=\"text\" id=\"Customer\" name=\"Customer\"[^>]* value=\"ACME\"", single);
			Assert.Matches("<input type=\"text\" id=\"Amount\" name=\"Amount\"[^>]* value=\"250", single);

			// A multiple form's row names its inputs <field>_<row id>.
			string multiple = site.Probe.RenderForm(true);
			Assert.Contains("<th style=\"\">Customer</th>", multiple);
			Assert.Matches("<input type=\"text\" id=\"Customer_1\" name=\"Customer_1\"[^>]* value=\"ACME\"", multiple);
		}

		[Fact]
		public void ChooseRecipientsListsTheUsersOfTheDefaultListAndTheDepartmentsOfAStepsOwnList()
		{
			string cookie = Alice(), page = "/_layouts/ChooseRecipients.aspx?";

			Exchange users = site.Send("GET", page + site.Probe.StartMessageProcess(false), null, cookie);
			Exchange departments = site.Send("GET", page + site.Probe.StartMessageProcess(true), null, cookie);

			Assert.True(users.Status == 200, TestSites.Body(users));
			Assert.Contains(">Alice Lee (alice@example.org)</li>", TestSites.Body(users));
			Assert.Contains(">Bob Ray (bob@example.org)</li>", TestSites.Body(users));
			Assert.True(departments.Status == 200, TestSites.Body(departments));
			Assert.Contains(">Head office</li>", TestSites.Body(departments));
			Assert.Contains(">Sales</li>", TestSites.Body(departments));
		}
	}
}
