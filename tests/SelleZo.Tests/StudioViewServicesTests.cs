using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using SelleZo.Sequence.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Diagnostics.Views;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Obs.Views.Groups;
using SelleZo.Sequence.Obs.Views.Users;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Views;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The studio's view services listed in an engine's configuration over the tests' memory stores: the
	/// abandoned instances rule, and the roles in a group read as the roles-in-group pages read them
	/// (their markup has no Obs master, which the pages' code casts their master to, so they can't run);
	/// and the portal's data stream dashboards view as 044's data stream selector reads it. The
	/// studio's pages that read the stuck instances and a group's members run in
	/// <see cref="StudioViewPagesTests"/>.
	/// </summary>
	public class StudioViewServicesTests
	{
		/// <summary>
		/// A step that fails when it runs.
		/// </summary>
		[Serializable]
		[ActivityMetadata(FailingActivity.TypeId)]
		[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
		public sealed class FailingActivity : Activity
		{
			public const string TypeId = "{7D0C2E94-3B61-4A58-8F1E-52C9A0B7D413}";

			protected internal override void Execute(ActivityExecutionContext ctx)
			{
				throw new InvalidOperationException("The order service is down.");
			}
		}

		/// <summary>
		/// The tests' organisation, as the system database's stand-in's organisation store's settings: alice (7), bob (8)
		/// and carol (9) in Sales (2); alice manages it, bob is its Clerk (role 1), carol its Buyer (role 2); alice's title is Buyer.
		/// </summary>
		internal const string SalesOrganization = "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\""
			+ " users=\"7:alice:secret:Alice:Lee:alice@example.com:2;8:bob:pw:Bob:Ray:bob@example.com;9:carol:pw:Carol:Diaz:carol@example.com\""
			+ " groups=\"2:Sales:0\" roles=\"1:Clerk;2:Buyer\" members=\"7:2:manager;8:2;9:2\" assignments=\"8:2:1;9:2:2\" />";

		/// <summary>
		/// An engine as the studio's configuration lists it: the workflow and Obs services and the
		/// studio's view services, over the tests' memory stores and the Sales organisation.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity));
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Diagnostics.Views.StuckWorkflowInstancesViewService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Obs.Views.Groups.EmployeesRolesInGroupViewService, SelleZo.Sequence\" />"
				+ "</services><persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" globalVariables=\"true\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ SalesOrganization
				+ "</persistence></sequence.engine>");
		}

		static SecurityContext AsAlice(IWorkflowEngine engine)
		{
			IUserInfo user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(7);
			return SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), true);
		}

		static List<ObjectDataRecord> Read(IViewService view, ViewSettings settings)
		{
			using (ObjectDataReader reader = view.GetView(settings))
				return reader.ToList();
		}

		[Fact]
		public void AbandonedInstancesAreTheRunningOnesNotUpdatedSinceTheBound()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (AsAlice(engine))
				{
					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
					Workflow waits = TestWorkflows.Flow("Approval", new WaitActivity { Name = "Approve" });
					Workflow done = TestWorkflows.Flow("Notice");
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(waits);
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(done);
					long waiting = execution.StartWorkflow(waits.Id).Id;
					execution.StartWorkflow(done.Id);

					// As the error handling page asks for the abandoned processes.
					var view = engine.GetServiceWithCheck<IStuckWorkflowInstancesViewService>();
					var settings = (StuckWorkflowInstancesViewSettings)view.CreateViewSettings();
					settings.StuckWorkflowInstanceViewType = StuckWorkflowInstanceViewType.AbandonedProcess;
					settings.SortField = "fldLastUpdated";
					settings.SortDirection = SortDirection.Descending;
					settings.UpdatedTo = DateTime.Now.AddMinutes(1);
					ObjectDataRecord row = Assert.Single(Read(view, settings));
					Assert.Equal(waiting, row["fldId"]);
					Assert.Equal("Approve", row["fldPending"]);

					// The page's default bound: not updated in the last six months.
					settings.UpdatedTo = DateTime.Now.AddMonths(-6);
					Assert.Empty(Read(view, settings));
				}
			});
		}

		[Fact]
		public void RolesInGroupViewMarksEachEmployeesRolesAndTheGroupManager()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				// As the roles-in-group pages ask, 039's name search URL-encoded.
				var view = engine.GetServiceWithCheck<IEmployeesRolesInGroupViewService>();
				var settings = (GroupViewSettings)view.CreateViewSettings();
				settings.PageSize = 2;
				settings.PageNum = 1;
				settings.GroupId = 2;
				List<ObjectDataRecord> rows = Read(view, settings);
				Assert.Equal(3, settings.TotalRows);
				Assert.Equal(new[] { "Alice Lee", "Bob Ray" }, rows.Select(r => r.GetValue<string>("EmployeeName")));
				Assert.Equal(new[] { 0, 1 }, rows.Select(r => r.GetValue<int>("Clerk")));
				Assert.Equal(new[] { 1, 0 }, rows.Select(r => r.GetValue<int>("Group Manager")));

				settings.PageNum = 1;
				settings.EmployeeNameFilter = "Carol%20D";
				ObjectDataRecord carol = Assert.Single(Read(view, settings));
				Assert.Equal(9, carol.GetValue<int>("fldEmployeeId"));
				Assert.Equal(1, carol.GetValue<int>("Buyer"));
				Assert.Equal("carol@example.com", carol.GetValue<string>("Email"));
			});
		}

		[Fact]
		public void DataStreamSelectorListsTheDashboardsOfTheRoleAuthorizedDataStream()
		{
			using (var domain = new DashboardsDomain())
			{
				string page = domain.Probe.RenderSelector();

				Assert.Contains("var allDashboards = [{\"ContainerName\":\"Default\",", page);
				Assert.Contains("\"DataStreamName\":\"Sales\"", page);
				Assert.Contains("\"DashboardName\":\"Overview\"", page);
			}
		}
	}

	/// <summary>
	/// The data streams site with the dashboards view service listed beside the runtime.
	/// </summary>
	public sealed class DashboardsDomain : DataStreamsSite<DashboardsProbe>
	{
		public DashboardsDomain() : base("sz-dashboards-", "<add type=\"SelleZo.Sequence.DataStreams.Runtime.DataStreamDashboardsViewService, SelleZo.Sequence.DataStreams\" />") { }
	}

	/// <summary>
	/// Runs inside <see cref="DashboardsDomain"/>: saves a data stream with a dashboard, then renders
	/// 044's data stream selector over an engine that loads it.
	/// </summary>
	public sealed class DashboardsProbe : MarshalByRefObject, IDomainProbe
	{
		public string RenderSelector()
		{
			new DataStreamsProbe().DefineOrdersStream(dataStream =>
			{
				dataStream.Dashboards.Add(new Dashboard { Name = "Overview" });
				dataStream.AuthorizationPolicies.Add(new RoleBasedAuthorizationPolicy());
			});

			var output = new StringWriter();
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", output));
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				using (new WorkflowEngineScope(runtime.CreateContext(engine)))
				{
					new SelectorPage().ProcessRequest(HttpContext.Current);
					HttpContext.Current.Response.Flush();
				}
				return output.ToString();
			}
			catch (Exception ex)
			{
				// The domain's exceptions don't cross back to the test's domain; their text does.
				return "error: " + ex;
			}
			finally
			{
				HttpContext.Current = null;
				runtime.Shutdown();
			}
		}

		/// <summary>
		/// A page whose form holds a script manager, as the portal's masters do, and the selector. The data streams site declares no web section, which
		/// the widget's token needs when it registers itself in its pre-render, so the page hides the
		/// selector once it has loaded (and registered its dashboards).
		/// </summary>
		sealed class SelectorPage : Page
		{
			readonly DataStreamSelector selector = new DataStreamSelector { ID = "selector" };

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				// Mono fills the request's server variables into Params as they are first read.
				foreach (string key in Request.Params.AllKeys)
				{
					var value = Request.Params[key];
				}
				var form = new HtmlForm { ID = "form" };
				form.Controls.Add(new ScriptManager { ID = "scriptManager" });
				form.Controls.Add(selector);
				Controls.Add(form);
			}

			protected override void OnLoadComplete(EventArgs e)
			{
				base.OnLoadComplete(e);
				selector.Visible = false;
			}
		}

		public void Unload()
		{
			HttpRuntime.UnloadAppDomain();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	/// <summary>
	/// The design studio's site (sites/Studio) in a temporary folder, hosted as <see cref="StudioSite"/>
	/// hosts it, over the tests' memory stores and the Sales organisation.
	/// </summary>
	public sealed class StudioViewsSite : StudioTestSite<StudioViewsProbe>
	{
		public StudioViewsSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity), typeof(StudioViewServicesTests.FailingActivity), typeof(StoredProcedureActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryExecutionDataProvider, SystemDatabase\" />"
				+ StudioViewServicesTests.SalesOrganization
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
		}
	}

	/// <summary>
	/// Runs inside <see cref="StudioViewsSite"/>'s domain: runs a page of the site as its class, for an
	/// administrator (alice) signed in to the studio's session, over the engine the web module started.
	/// </summary>
	public sealed partial class StudioViewsProbe : SiteProbe
	{
		static readonly TestUser Administrator = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice Lee", FirstName = "Alice", LastName = "Lee", IsAdministrator = true, IsDeveloper = true };

		/// <summary>
		/// Starts the workflows (Start, a failing step, End) and (Start, a waiting step, End) as alice;
		/// returns the ids of the two instances.
		/// </summary>
		public long[] StartFailedAndWaitingInstances()
		{
			var user = new AuthenticatedUser(Administrator, Administrator, null);
			IWorkflowEngine engine = WorkflowEngineHttpModule.Engine;
			using (SecurityManager.Impersonate(user, true))
			{
				var design = engine.GetServiceWithCheck<IWorkflowDesignService>();
				var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
				Workflow failing = TestWorkflows.Flow("Order intake", new StudioViewServicesTests.FailingActivity { Name = "Call order service" });
				Workflow waits = TestWorkflows.Flow("Approval", new WaitActivity { Name = "Approve" });
				design.AddWorkflow(failing);
				design.AddWorkflow(waits);
				return new[] { execution.StartWorkflow(failing.Id).Id, execution.StartWorkflow(waits.Id).Id };
			}
		}

		/// <summary>
		/// Creates the page of the virtual path as the site builds it and processes it with a GET of
		/// the query given, in a session that holds the signed-in user; returns what it wrote.
		/// </summary>
		public string ProcessPage(string virtualPath, string query)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Administrator, Administrator, null), true);
		}

		/// <summary>
		/// Starts the workflow (Start, a waiting step, a stored procedure step whose parameter @RunId is the
		/// workflow instance's id, End) as alice; returns the workflow's, the stored procedure step's and the
		/// instance's ids.
		/// </summary>
		public string[] StartStoredProcedureRun()
		{
			var user = new AuthenticatedUser(Administrator, Administrator, null);
			IWorkflowEngine engine = WorkflowEngineHttpModule.Engine;
			using (SecurityManager.Impersonate(user, true))
			{
				var step = new StoredProcedureActivity { Name = "Record order", StoredProcedureName = "RecordOrder" };
				step.Parameters.Add(new SelleZo.Sequence.Data.DbDataSourceParameter("@RunId", System.Data.DbType.Int64, SelleZo.Sequence.Expressions.SqExpression.Object("rt.WorkflowInstance.WorkflowInstanceId")));
				Workflow workflow = TestWorkflows.Flow("Order record", new WaitActivity { Name = "Approve" }, step);
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
				long run = engine.GetServiceWithCheck<IWorkflowExecutionService>().StartWorkflow(workflow.Id).Id;
				return new[] { workflow.Id.ToString(), step.Id.ToString(), run.ToString() };
			}
		}

		/// <summary>
		/// Posts the request body given to the page of the virtual path as the studio's script sends it (text/xml),
		/// for alice; returns what it wrote.
		/// </summary>
		public string PostXml(string virtualPath, string body)
		{
			return ProcessStudioPage(virtualPath, "", new AuthenticatedUser(Administrator, Administrator, null), true, body, null, "text/xml");
		}
	}

	public class StudioViewPagesTests : IClassFixture<StudioViewsSite>
	{
		readonly StudioViewsSite site;

		public StudioViewPagesTests(StudioViewsSite site)
		{
			this.site = site;
		}

		[Fact]
		public void ErrorHandlingPageListsTheFailedInstanceWithTheStepItFailedOn()
		{
			long[] ids = site.Probe.StartFailedAndWaitingInstances();

			string page = site.Probe.ProcessPage("~/Modules/WFDebug/ErrorHandling.aspx", "");

			Assert.Contains("<td>" + ids[0] + "</td><td>Order intake</td>", page);
			Assert.Contains("<td style=\"width:200px;\">Call order service</td>", page);
			Assert.DoesNotContain("Approval", page);
		}

		[Fact]
		public void AssignRolesPageListsTheGroupsMembersThatHoldARoleThere()
		{
			string page = site.Probe.ProcessPage("~/Tables/OrgTree/ResAdmin/AssignRoles.aspx", "Key=a2");

			Assert.Contains("<td>Bob Ray</td><td>Clerk</td>", page);
			Assert.Contains("Update_onclick(&#39;8&#39;,&#39;a2&#39;,&#39;Sales&#39;,&#39;2&#39;)", page);
			Assert.Contains("<td>Carol Diaz</td>", page);
			Assert.DoesNotContain("Alice", page);
		}

		/// <summary>
		/// The stored procedure step's tester evaluates each parameter's expression over the run it is asked
		/// for, so a parameter that reads the workflow instance shows the run's value (there is no database
		/// here, so the call itself is reported as failed).
		/// </summary>
		[Fact]
		public void StoredProcedureTesterEvaluatesAParameterOverTheRun()
		{
			string[] ids = site.Probe.StartStoredProcedureRun();

			string page = site.Probe.PostXml("~/Modules/WorkFlow/Wizard/ConditionWizard/XMLHttpTestBussinessRules.aspx", "<root><activityId>" + ids[1]
				+ "</activityId><workflowId>" + ids[0] + "</workflowId><workflowInstanceId>" + ids[2] + "</workflowInstanceId><activityInstanceId>0</activityInstanceId></root>");

			Assert.Contains("<parameter name=\"@RunId\" value=\"" + ids[2] + "\" status=\"1\"", page);
		}

		[Fact]
		public void AssignRolesPageGivesTheSecondMemberItsUpdateButton()
		{
			string page = site.Probe.ProcessPage("~/Tables/OrgTree/ResAdmin/AssignRoles.aspx", "Key=a2");

			Assert.Contains("Update_onclick(&#39;9&#39;,&#39;a2&#39;,&#39;Sales&#39;,&#39;2&#39;)", page);
		}
	}
}
