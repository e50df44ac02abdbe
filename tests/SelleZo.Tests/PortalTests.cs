using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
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
	/// The runtime portal's site (the repository's sites/Portal markup) in a temporary folder,
	/// hosted in an ASP.NET application domain as XspLite hosts it, over the tests' own stores: its
	/// web.config lists the engine's authentication, organisation, authorization, workflow and view
	/// services, the tests' memory providers under persistence (the users alice/secret and
	/// bob/pw), forms sign-in at _layouts/FormLogin.aspx, the site's global texts, and the engine
	/// and sign-in modules.
	/// </summary>
	public sealed class PortalSite : IDisposable
	{
		readonly string site;

		public PortalSite()
		{
			site = TestSites.Copy("Portal");

			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity), typeof(ViewServicesTests.ReviewActivity));

			TestEngines.WriteConfiguration(Path.Combine(site, "web.config"), TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"authentication\" type=\"SelleZo.Sequence.Security.Configuration.AuthenticationConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"resources\" type=\"SelleZo.Sequence.Configuration.ResourcesConfigurationSection, SelleZo.Sequence\" />",
				"<sequence.engine>"
				+ "<resources resXFilesLocation=\"App_Data/Resources/\" />"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Security.AuthenticationService, SelleZo.Sequence\" providers=\"" + typeof(PortalRequestUserProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AuthorizationService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Views.WorkflowTemplatesViewService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Views.WorkflowInstancesViewService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.MessagingService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Views.WorkflowActivityLogViewService, SelleZo.Sequence\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryDefinitionDataProvider, SelleZo.Tests.Persistence\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryExecutionDataProvider, SelleZo.Tests.Persistence\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemorySystemDataSourceProvider, SelleZo.Tests.Persistence\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryObsDataProvider, SelleZo.Tests.Persistence\" users=\"7:alice:secret:Alice:Lee;8:bob:pw:Bob:Ray\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryAuthorizationDataProvider, SelleZo.Tests.Persistence\" />"
				+ "<add type=\"" + typeof(ObsMessagingTests.RecordingMessagingProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "<authentication enabled=\"true\"><forms enabled=\"true\"><web loginUrl=\"~/_layouts/FormLogin.aspx\" defaultUrl=\"~/_layouts/RunTime.aspx\" /></forms></authentication>"
				+ "</sequence.engine>"
				+ "<system.web><authentication mode=\"None\" /><customErrors mode=\"Off\" /><compilation debug=\"true\" batch=\"false\" />"
				+ "<httpModules><add name=\"WorkflowEngine\" type=\"SelleZo.Sequence.Web.WorkflowEngineHttpModule, SelleZo.Sequence.Web\" />"
				+ "<add name=\"Authentication\" type=\"SelleZo.Sequence.Web.AuthenticationModule, SelleZo.Sequence.Web\" /></httpModules>"
				+ "<pages><controls><add tagPrefix=\"asp\" namespace=\"System.Web.UI\" assembly=\"System.Web.Extensions, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35\" /></controls></pages>"
				+ "</system.web>");

			// The folder ends with a separator, as a web server gives it, so the site's relative folders resolve inside it.
			Probe = (PortalProbe)ApplicationHost.CreateApplicationHost(typeof(PortalProbe), "/", site + Path.DirectorySeparatorChar);
		}

		public PortalProbe Probe { get; private set; }

		/// <summary>
		/// Sends a request as a browser would; a user name and password ("alice:secret") sign it in.
		/// </summary>
		public Exchange Send(string verb, string pathAndQuery, string form, string user)
		{
			var exchange = TestSites.Request(verb, pathAndQuery);
			if (user != null)
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>(PortalRequestUserProvider.Header, user));
			if (form != null)
			{
				exchange.RequestBody = Encoding.UTF8.GetBytes(form);
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Type", "application/x-www-form-urlencoded"));
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Length", exchange.RequestBody.Length.ToString()));
			}
			return Probe.Send(exchange);
		}

		public static string Header(Exchange exchange, string name)
		{
			return exchange.ResponseHeaders.Where(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value).FirstOrDefault();
		}

		/// <summary>
		/// A postback of a page as its form rendered it (its hidden state fields), with the fields given.
		/// </summary>
		public static string PostBack(Exchange page, params string[] fields)
		{
			return TestSites.PostBack(TestSites.Body(page), fields);
		}

		public void Dispose()
		{
			Probe.Close();
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// Signs a request's user in through the authentication service: the request names the user
	/// and password in the header <see cref="Header"/> ("name:password"), which the service hands
	/// to the organisation store as a user name token. No part issues the session that a sign-in
	/// marks to be issued (SequenceSessionActionState.Issue), so a test's later requests sign in so.
	/// </summary>
	public sealed class PortalRequestUserProvider : AuthenticationProvider
	{
		public const string Header = "X-Portal-User";

		public override bool CanCreateToken()
		{
			return HttpContext.Current != null && HttpContext.Current.Request.Headers[Header] != null;
		}

		public override AuthenticationToken CreateToken()
		{
			string[] user = HttpContext.Current.Request.Headers[Header].Split(':');
			return new UsernameAuthenticationToken(user[0], user[1], false);
		}

		public override bool CanAuthenticate(AuthenticationToken token)
		{
			return false;
		}

		public override IUserInfo Authenticate(AuthenticationToken token)
		{
			return null;
		}
	}

	/// <summary>
	/// Runs inside <see cref="PortalSite"/>'s domain: passes requests to ASP.NET as XspLite does,
	/// and reaches the engine the web module started, as a user of the organisation store.
	/// </summary>
	public sealed class PortalProbe : SiteProbe
	{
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

		[Fact]
		public void SignInPageRefusesAWrongPassword()
		{
			Exchange answer = SignIn("alice", "wrong");

			Assert.True(answer.Status == 200, TestSites.Body(answer));
			Assert.True(TestSites.Body(answer).Contains(WrongCredentials), TestSites.Body(answer));
		}

		[Fact]
		public void SignInPageLetsTheUserInWithTheRightPassword()
		{
			Exchange answer = SignIn("alice", "secret");

			Assert.True(answer.Status == 302, TestSites.Body(answer));
			Assert.Equal("/_layouts/RunTime.aspx", PortalSite.Header(answer, "Location"));
		}

		[Fact]
		public void RunTimeStartsAProcessTheUserMayStartWhichShowsAsTheUsersInstance()
		{
			Guid leave = site.Probe.AddProcess("Leave request", 7);
			site.Probe.AddProcess("Payroll run", 8);

			Assert.Contains("Leave request", site.Probe.StartableProcesses(7));
			Assert.DoesNotContain("Payroll run", site.Probe.StartableProcesses(7));

			Exchange answer = site.Send("GET", "/_layouts/RunTime.aspx?workflowId=" + leave, null, "alice:secret");

			Assert.True(answer.Status == 302, TestSites.Body(answer));
			Match started = Regex.Match(PortalSite.Header(answer, "Location"), "^/_layouts/RunTime.aspx\\?workflowInstanceId=(\\d+)$");
			Assert.True(started.Success, PortalSite.Header(answer, "Location"));
			Assert.Contains(started.Groups[1].Value + " Leave request Idle", site.Probe.Instances(7, WorkflowInstanceViewStatus.Open));
			Exchange instance = site.Send("GET", PortalSite.Header(answer, "Location"), null, "alice:secret");
			Assert.True(instance.Status == 200, TestSites.Body(instance));
			Assert.Contains("class=\"weSideBarTitle\">Leave request<", TestSites.Body(instance));
			Assert.Empty(site.Probe.Instances(8, WorkflowInstanceViewStatus.All));
		}

		[Fact]
		public void RunTimeRefusesToStartAProcessTheUserMayNotStart()
		{
			Guid payroll = site.Probe.AddProcess("Payroll close", 8);

			Exchange answer = site.Send("GET", "/_layouts/RunTime.aspx?workflowId=" + payroll, null, "alice:secret");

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
			string location = PortalSite.Header(site.Send("GET", "/_layouts/RunTime.aspx?workflowId=" + trip, null, "alice:secret"), "Location");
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
	}
}
