using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Data;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site (the repository's sites/Studio: Global.asax and the markup) in a
	/// temporary folder, hosted in an ASP.NET application domain as XspLite hosts it, on the site's own
	/// web.config over the tests' memory stores (the user alice/secret, the group Head office with its
	/// Sales, the workflow designer's options, the administration and monitoring stores). A code
	/// editor's snippet file sits in the snippets folder the designer reads.
	/// </summary>
	public sealed class StudioSite : IDisposable
	{
		readonly string site;

		public StudioSite()
		{
			site = TestSites.Copy("Studio");

			string snippets = Directory.CreateDirectory(Path.Combine(site, "Shared Resources", "Components", "Forms", "Snippets")).FullName;
			File.WriteAllText(Path.Combine(snippets, "table.sqsnippet"), "<CodeSnippets xmlns=\"http://schemas.sellezo.com/sequence/2014/10/codeeditor/snippets\">"
				+ "<CodeSnippet><Language>html</Language><Title>Table</Title><Shortcut>tbl</Shortcut><Code>&lt;table&gt;&lt;/table&gt;</Code></CodeSnippet>"
				+ "</CodeSnippets>");

			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity));

			Configure(site, "",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0;2:Sales:1\" roles=\"1:Approver\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryDesignerOptionDataProvider, SystemDatabase\" designers=\"AppStudio=" + typeof(SelleZo.Sequence.AppStudio.DesignerOption.WorkflowDesignerOptionService).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryAdministrationDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryMonitoringDataProvider).AssemblyQualifiedName + "\" />");

			// The folder ends with a separator, as a web server gives it, so the site's relative folders resolve inside it.
			Probe = (StudioProbe)ApplicationHost.CreateApplicationHost(typeof(StudioProbe), "/", site + Path.DirectorySeparatorChar);
			// A first request starts the site's engine (the data stream runtime finds its themes' folder in a request only).
			TestSites.Body(Probe.Send(TestSites.Request("GET", "/Login.aspx")));
		}

		public StudioProbe Probe { get; private set; }

		/// <summary>
		/// The stores that the studio's engine reads when it starts: the system tables, the data stream
		/// packages, the hot operations store and the job definitions.
		/// </summary>
		internal static readonly string Stores = "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" />"
			+ "<add type=\"" + typeof(SystemDatabase.MemoryDataStreamPackageDataProvider).AssemblyQualifiedName + "\" />"
			+ "<add type=\"" + typeof(SystemDatabase.MemoryHotOperationDataProvider).AssemblyQualifiedName + "\" />"
			+ "<add type=\"" + typeof(SystemDatabase.MemoryJobDefinitionDataProvider).AssemblyQualifiedName + "\" />";

		/// <summary>
		/// Builds a copied studio's web.config from the site's own (<see cref="TestSites.Configure"/>): the providers
		/// given and <see cref="Stores"/> under persistence, the stand-in services given, the engine's sections and
		/// elements given; the authentication service signs a request in by its header (<see cref="StudioRequestUserProvider"/>).
		/// The host's first request starts the engine (the data stream runtime maps its themes' folder in a request only).
		/// </summary>
		internal static void Configure(string site, string services, string providers, string sections = "", string engine = "")
		{
			TestSites.Configure(site, services, providers + Stores, sections, engine, config => config.Element("sequence.engine").Element("services").Elements()
				.Single(s => ((string)s.Attribute("type")).StartsWith("SelleZo.Sequence.Security.AuthenticationService,"))
				.SetAttributeValue("providers", typeof(StudioRequestUserProvider).AssemblyQualifiedName));
		}

		/// <summary>
		/// A GET as a browser sends it; a user name and password ("alice:secret") sign it in.
		/// </summary>
		public Exchange Get(string pathAndQuery, string user)
		{
			var exchange = TestSites.Request("GET", pathAndQuery);
			if (user != null)
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>(StudioRequestUserProvider.Header, user));
			return Probe.Send(exchange);
		}

		public void Dispose()
		{
			TestSites.Close(Probe);
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// A copied studio site hosted as <see cref="StudioSite"/> hosts it, on the configuration that
	/// <see cref="StudioSite.Configure"/> builds from the shipped one with the stand-ins and memory providers given; its
	/// first request starts the engine.
	/// </summary>
	public abstract class StudioTestSite<TProbe> : IDisposable where TProbe : SiteProbe
	{
		readonly string site;

		protected StudioTestSite(string standIns, string providers)
		{
			site = TestSites.Copy("Studio");
			StudioSite.Configure(site, standIns, providers);
			Probe = (TProbe)ApplicationHost.CreateApplicationHost(typeof(TProbe), "/", site + Path.DirectorySeparatorChar);
			TestSites.Body(Probe.Send(TestSites.Request("GET", "/Login.aspx")));
		}

		public TProbe Probe { get; private set; }

		public void Dispose()
		{
			TestSites.Close(Probe);
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// Signs a request's user in through the authentication service: the request names the user
	/// and password in the header <see cref="Header"/> ("name:password"), which the service hands
	/// to the organisation store as a user name token. The studio's sign-in page runs behind its
	/// licence check, so the studio tests' requests sign in so.
	/// </summary>
	public sealed class StudioRequestUserProvider : AuthenticationProvider
	{
		public const string Header = "X-Studio-User";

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
	/// Runs inside <see cref="StudioSite"/>'s domain: passes requests to ASP.NET as XspLite does, and
	/// runs a page of the site as its class, with the request it expects, for a developer of the
	/// studio, over the engine the web module started.
	/// </summary>
	public sealed partial class StudioProbe : SiteProbe
	{
		static readonly TestUser Developer = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice Lee", FirstName = "Alice", LastName = "Lee", IsAdministrator = true, IsDeveloper = true };
		readonly System.Web.SessionState.SessionStateItemCollection session = new System.Web.SessionState.SessionStateItemCollection();

		/// <summary>
		/// Saves a workflow (Start, End, its diagram) as the designer's new-workflow wizard does; returns its id.
		/// </summary>
		public Guid AddWorkflow(string name)
		{
			Workflow workflow = TestWorkflows.Flow(name);
			workflow.Diagrams.Add(new WorkflowDiagram());
			var developer = new AuthenticatedUser(Developer, Developer, null);
			using (SecurityManager.Impersonate(developer, true))
				WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
			return workflow.Id;
		}

		/// <summary>
		/// Saves a solution as the studio's wizard does; returns its id.
		/// </summary>
		public Guid AddSolution(string name)
		{
			var solution = new Solution { Name = name };
			var developer = new AuthenticatedUser(Developer, Developer, null);
			using (SecurityManager.Impersonate(developer, true))
				WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDesignService>().AddSolution(solution);
			return solution.Id;
		}

		/// <summary>
		/// Adds a top workflow category through the administration service and puts the workflow's space in it.
		/// </summary>
		public void AddCategory(string name, Guid workflowId)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			var administration = engine.GetServiceWithCheck<IAdministrationService>();
			Guid categoryId = Guid.NewGuid();
			administration.AddCategory(categoryId, name, "", Guid.Empty, 1);
			administration.AddWorkflowSpaceToCategory(engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowId).Space.Id, categoryId);
		}

		/// <summary>
		/// The KPI range editor of the site (its markup, ~/Web/UI/Analytics/KpiRangeEditorForm.ascx) on a page
		/// that serves the dashboard's state, editing a KPI over the dashboard's numeric column: clicks the grid's
		/// "add range" link and returns the names of the KPI's ranges.
		/// </summary>
		public string[] AddKpiRangeThroughTheGridsLink()
		{
			var dashboard = new SelleZo.Sequence.Analytics.Dashboard { Name = "Orders" };
			var amount = new SelleZo.Sequence.Analytics.DataColumn { Name = "Amount", Type = System.Data.DbType.Decimal, Visible = true };
			dashboard.DataView.Columns.Add(amount);
			var kpi = new SelleZo.Sequence.Analytics.Kpi { Name = "Volume", DataColumn = new SelleZo.Sequence.Analytics.DataColumnReference(amount.Id) };
			dashboard.Kpis.Add(kpi);

			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
			try
			{
				var page = new DashboardPage(new SelleZo.Sequence.Analytics.Design.DashboardState(new SelleZo.Sequence.Analytics.Design.DashboardObserver()) { Dashboard = dashboard });
				var editor = (SelleZo.Sequence.Analytics.Design.KpiRangeEditorForm)page.LoadControl("~/Web/UI/Analytics/KpiRangeEditorForm.ascx");
				page.Controls.Add(editor);
				editor.CurrentKpi = kpi;

				// The grid takes in its table as the page's rendering has it do.
				editor.FindControl("KpiRangesGrid").FindControl("ctl00");
				var link = (System.Web.UI.WebControls.LinkButton)Find(editor, "AddNewRangeLinkButton");
				((System.Web.UI.IPostBackEventHandler)link).RaisePostBackEvent(null);
				return kpi.Ranges.Select(r => r.Name).ToArray();
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		static System.Web.UI.Control Find(System.Web.UI.Control parent, string id)
		{
			if (parent.ID == id)
				return parent;
			foreach (System.Web.UI.Control child in parent.Controls)
			{
				System.Web.UI.Control found = Find(child, id);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>A page that serves the dashboard designer's state to its controls.</summary>
		sealed class DashboardPage : System.Web.UI.Page, IServiceProviderEx
		{
			readonly SelleZo.Sequence.Analytics.Design.IDashboardState state;

			public DashboardPage(SelleZo.Sequence.Analytics.Design.IDashboardState state)
			{
				this.state = state;
				EnableEventValidation = false;
			}

			public object GetService(Type serviceType) { return serviceType == typeof(SelleZo.Sequence.Analytics.Design.IDashboardState) ? state : null; }
			public T GetService<T>() { return (T)GetService(typeof(T)); }
		}

		/// <summary>
		/// Creates the page of the virtual path as the site builds it and processes it with a GET of
		/// the query given, for the developer (in a session of the developer's where the page reads one);
		/// returns what it wrote.
		/// </summary>
		public string ProcessPage(string virtualPath, string query, bool session = false)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), session);
		}

		/// <summary>
		/// The same with a POST of the form given.
		/// </summary>
		public string PostPage(string virtualPath, string query, string form)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), false, form);
		}

		/// <summary>
		/// The same in the developer's session, one for the probe's requests, with a GET of the query given or a POST of
		/// the form given.
		/// </summary>
		public string ProcessPageInSession(string virtualPath, string query, string form)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), true, form, session);
		}

		/// <summary>
		/// The stored chart, as "type show-description investigate-link drill-down-link", read back through GetCharts.
		/// </summary>
		public string Chart(Guid id)
		{
			Chart chart = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IMonitoringService>().GetCharts()[id];
			return chart.Type + " " + chart.ShowDesc + " " + chart.InvetigateLink + " " + chart.DrillDownLink;
		}

		/// <summary>
		/// The stored palettes, as "id name colours", through the engine's monitoring service.
		/// </summary>
		public string[] Palettes()
		{
			return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IMonitoringService>().GetPalettes().Select(p => p.Id + " " + p.Name + " " + p.ColorList).ToArray();
		}
	}

	public class StudioSiteTests : IClassFixture<StudioSite>
	{
		readonly StudioSite site;

		public StudioSiteTests(StudioSite site)
		{
			this.site = site;
		}

		[Fact]
		public void APageOfTheStudioEndsOnTheLicencePageWithItsMessage()
		{
			Exchange page = site.Get("/Web/UI/Deployment/DeploymentManagement.aspx?workflowId=" + Guid.NewGuid(), "alice:secret");

			Assert.Equal(200, page.Status);
			string body = TestSites.Body(page);
			Assert.Contains("<span id=\"lblDetails\">License validation failed.<br>The following error was thrown:<br>", body);
			Assert.DoesNotContain("lbtnCreateNewVersion", body);
		}

		[Fact]
		public void TheSignInFormSignsInAUserOfTheStoreWhoseSessionEndsOnTheLicencePage()
		{
			string form = TestSites.Body(site.Get("/Login.aspx", null));
			Exchange signedIn = Send("POST", "/Login.aspx", TestSites.PostBack(form, "txtUserName=alice", "txtPassword=secret", "txtResolution=1024", "txtUserGMT=0"), null);

			Assert.Equal(302, signedIn.Status);
			Assert.Equal("/Default.aspx", PortalSite.Header(signedIn, "Location"));
			bool expired;
			string body = TestSites.Body(Send("GET", "/Default.aspx", null, PortalSite.SessionCookie(signedIn, out expired)));
			Assert.Contains("<span id=\"lblDetails\">License validation failed.<br>The following error was thrown:<br>", body);
		}

		Exchange Send(string verb, string pathAndQuery, string form, string cookie)
		{
			var exchange = TestSites.Request(verb, pathAndQuery);
			if (cookie != null)
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Cookie", cookie));
			if (form != null)
			{
				exchange.RequestBody = Encoding.UTF8.GetBytes(form);
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Type", "application/x-www-form-urlencoded"));
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Length", exchange.RequestBody.Length.ToString()));
			}
			return site.Probe.Send(exchange);
		}

		[Fact]
		public void TheSnippetsHandlerAnswersARequestWithoutASession()
		{
			Exchange script = site.Get("/Web/UI/CodeEditor/SnippetsHttpHandler.ashx?n=Sequence.AspMarkupFormSnippets&l=html", "alice:secret");

			Assert.Equal(200, script.Status);
			Assert.DoesNotContain(script.ResponseHeaders, h => h.Value.Contains("ASP.NET_SessionId"));
			string body = TestSites.Body(script);
			Assert.StartsWith("(function() {\n\nCodeMirror.registerHelper(\"snippets\", ", body);
			Assert.Contains("\"tbl\":{", body);
			Assert.Contains("\\u003ctable\\u003e\\u003c/table\\u003e", body);
		}

		[Fact]
		public void TheAdministrationServiceAnswersItsScriptProxyWithBothCheckAccessMethods()
		{
			Exchange js = site.Get("/Administration/AdministrationService.asmx/js", "alice:secret");

			string body = TestSites.Body(js);
			Assert.True(js.Status == 200, js.Status + " " + body);
			Assert.Contains("CheckAccessMenuItems", body);
		}

		[Fact]
		public void TheDeploymentPageOffersTheStoredWorkflowsVersionCommands()
		{
			Guid workflowId = site.Probe.AddWorkflow("Leave request");

			string page = site.Probe.ProcessPage("~/Web/UI/Deployment/DeploymentManagement.aspx", "workflowId=" + workflowId);

			Assert.Contains("CreateNewVersion.aspx?workflowId=" + workflowId, page);
		}

		[Fact]
		public void TheWorkflowDesignersDiagramWindowOpensTheStoredWorkflow()
		{
			Guid workflowId = site.Probe.AddWorkflow("Expense claim");

			string page = site.Probe.ProcessPage("~/Web/UI/AppStudio/Default.aspx", "workflowId=" + workflowId + "&dtewindow=DiagramWindow");

			Assert.Contains("Expense claim - App Studio @127.0.0.1", page);
			Assert.Contains("var workflowId = '" + workflowId + "';", page);
			Assert.Contains("var diagramName = 'Expense claim';", page);
		}

		[Fact]
		public void TheOrganisationTreeShowsTheTopGroupOfTheStoreWithItsSubgroupsLeftToExpand()
		{
			string page = site.Probe.ProcessPage("~/OrganizationDefault.aspx", "");

			Assert.Contains("<span class=\"rtIn\">Head office</span>", page);
			Assert.DoesNotContain("Sales", page);
		}

		[Fact]
		public void TheStartScreensTreeOpensTheStoredCategoryOnItsWorkflow()
		{
			Guid workflowId = site.Probe.AddWorkflow("Travel request");
			site.Probe.AddCategory("Finance", workflowId);

			string page = site.Probe.ProcessPage("~/Default.aspx", "");

			string[] tops = Regex.Matches(page, "<li class=\"rtLI rtLIRoot\"[^>]*>.*?<span class=\"rtIn\"[^>]*>([^<]*)</span>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(new[] { "Administration", "Solutions", "Workflows" }, tops);
			Assert.Contains(">Finance</span>", page);
			Assert.DoesNotContain("Travel request", page);

			// The category's expand, posted back as the client does, with the page's view state and the tree's client state.
			string expanded = site.Probe.ProcessPage("~/Default.aspx", "__EVENTTARGET=administrationTree&__EVENTARGUMENT=Expand:2_0"
				+ "&__VIEWSTATE=" + Uri.EscapeDataString(Field(page, "__VIEWSTATE"))
				+ "&administrationTree_ClientState=" + Uri.EscapeDataString(HttpUtility.HtmlDecode(Field(page, "administrationTree_ClientState"))));

			Assert.Contains(">Travel request</span>", expanded);
		}

		static string Field(string page, string name)
		{
			return Regex.Match(page, "name=\"" + name + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;
		}

		[Fact]
		public void TheSolutionDashboardNamesTheStoredSolution()
		{
			Guid solutionId = site.Probe.AddSolution("Customer onboarding");

			string page = site.Probe.ProcessPage("~/Administration/SolutionDashboard.aspx", "SolutionId=" + solutionId);

			Assert.Contains("<span id=\"solutionNameLabel\" title=\"Customer onboarding\">Customer onboarding</span>", page);
			Assert.Contains("<span id=\"SolutionIdLabel\">ID: " + solutionId + "</span>", page);
		}

		[Fact]
		public void ThePalettePageAddsAPaletteThenStoresItsNewColours()
		{
			const string page = "~/Tables/UpdatePalette.aspx", palettes = "queryPath=sys:Monitoring/Palettes";
			string added = site.Probe.ProcessPage(page, palettes);
			site.Probe.PostPage(page, palettes, TestSites.PostBack(added, "NameTextBox=Warm", "DescriptionTextBox=Reds", "ColorListHiddenField=FF0000%2CFF8000", "UpdateButton=Update"));
			string id = Assert.Single(site.Probe.Palettes(), p => p.EndsWith(" Warm FF0000,FF8000")).Split(' ')[0];

			string update = site.Probe.ProcessPage(page, palettes + "&Id=" + id);
			Assert.Contains("value=\"FF0000,FF8000\"", update);
			site.Probe.PostPage(page, palettes + "&Id=" + id, TestSites.PostBack(update, "NameTextBox=Warm", "DescriptionTextBox=Reds", "ColorListHiddenField=800000%2CFFFF00", "UpdateButton=Update"));

			Assert.Contains(id + " Warm 800000,FFFF00", site.Probe.Palettes());
		}

		[Fact]
		public void TheMonitorWizardSavesANewChartThatGetChartsReadsBack()
		{
			const string page = "~/Tables/MonitorWizardNew.aspx", query = "queryPath=sys:Monitoring/Charts&CreateNew=1";
			string wizard = site.Probe.ProcessPageInSession(page, query, null);
			string id = Regex.Match(wizard, "var RecID = \"([^\"]*)\"").Groups[1].Value;

			site.Probe.ProcessPageInSession(page, query, TestSites.PostBack(wizard, "ddlMonitor=" + Guid.Empty, "ddlIndicators=" + Guid.Empty,
				"hStatistic=" + Guid.Empty, "hType=" + (int)ChartType.Pie, "hiddenRbstatistic=0", "CkbShowDesc=on",
				"txtInvestigate=Late.aspx", "txtTrends=", "txtDrillDown=Orders.aspx", "btnCreate=Add"));

			Assert.Equal("Pie True Late.aspx Orders.aspx", site.Probe.Chart(new Guid(id)));
		}
	
		[Fact]
		public void TheEmployeePageThatTheOrganisationsLinksReachShowsTheStoredUser()
		{
			string page = site.Probe.ProcessPage("~/Tables/UpdateEmployee.aspx", "Id=7&PageNum=&StartFrom=&opener=orgTree&groupID=2&tableId=&queryPath=sys:Employees/Employees");

			Assert.Contains("value=\"Alice\"", page);
			Assert.Contains("value=\"alice\"", page);
		}

		[Fact]
		public void TheRolesInGroupPageShowsTheGroupsRolesUnderTheMastersTitle()
		{
			string page = site.Probe.ProcessPage("~/Tables/OrgTree/ResAdmin/RolesInGroup.aspx", "GroupId=2", true);

			Assert.Contains("TableTitleLabel\">Roles in Group Sales</span>", page);
			Assert.Contains(">Approver<", page);
		}
	
		[Fact]
		public void AKpiRangeIsAddedThroughTheRangeGridsLink()
		{
			Assert.Equal(new[] { "Level1" }, site.Probe.AddKpiRangeThroughTheGridsLink());
		}
	}
}
