using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.Hosting;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site (the repository's sites/Studio: Global.asax and the markup) in a
	/// temporary folder, hosted in an ASP.NET application domain as XspLite hosts it, over the tests'
	/// own stores: the engine's sign-in, organisation, authorization, definition, design and designer
	/// options services, the tests' memory providers under persistence (the user alice/secret, the
	/// group Head office with its Sales, the workflow designer's options), forms sign-in at
	/// ~/Login.aspx, the settings the studio's AppConfig reads, and the engine and sign-in modules.
	/// A code editor's snippet file sits in the snippets folder the designer reads.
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

			Configure(site, "<add type=\"SelleZo.Sequence.Design.Services.DesginerOptionServiceWrapper, SelleZo.Sequence.Design\" />"
				+ "<add type=\"SelleZo.Sequence.Administration.AdministrationService, SelleZo.Sequence.Administration\" />"
				+ "<add type=\"SelleZo.Sequence.Obs.Views.Groups.EmployeesRolesInGroupViewService, SelleZo.Sequence\" />",
				"<add type=\"SelleZo.Tests.Persistence.MemoryDefinitionDataProvider, SelleZo.Tests.Persistence\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemorySystemDataSourceProvider, SelleZo.Tests.Persistence\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryObsDataProvider, SelleZo.Tests.Persistence\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0;2:Sales:1\" roles=\"1:Approver\" />"
				+ "<add type=\"" + typeof(PortalViewServicesTests.MemoryCategoriesProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryAuthorizationDataProvider, SelleZo.Tests.Persistence\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryDesignerOptionDataProvider, SelleZo.Tests.Persistence\" designers=\"AppStudio=" + typeof(SelleZo.Sequence.AppStudio.DesignerOption.WorkflowDesignerOptionService).AssemblyQualifiedName + "\" />");

			// The folder ends with a separator, as a web server gives it, so the site's relative folders resolve inside it.
			Probe = (StudioProbe)ApplicationHost.CreateApplicationHost(typeof(StudioProbe), "/", site + Path.DirectorySeparatorChar);
		}

		public StudioProbe Probe { get; private set; }

		/// <summary>
		/// Writes the studio's web.config into a copied site: the settings the studio's AppConfig reads, the sign-in,
		/// authorization, organisation, definition and design services and the services given, the providers given
		/// under persistence, forms sign-in at ~/Login.aspx, and the engine and sign-in modules.
		/// </summary>
		internal static void Configure(string site, string services, string providers)
		{
			TestEngines.WriteConfiguration(Path.Combine(site, "web.config"), TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"authentication\" type=\"SelleZo.Sequence.Security.Configuration.AuthenticationConfigurationSection, SelleZo.Sequence\" />",
				"<appSettings><add key=\"DataBaseName\" value=\"Sequence\" /><add key=\"TreeQuota\" value=\"500\" /><add key=\"LoginPage\" value=\"Login.aspx\" />"
				+ "<add key=\"EventSourceName\" value=\"SelleZo Sequence Studio\" /><add key=\"EventLogName\" value=\"Application\" /></appSettings>"
				+ "<sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Security.AuthenticationService, SelleZo.Sequence\" providers=\"" + typeof(PortalRequestUserProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AuthorizationService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ services
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ providers
				+ "</persistence>"
				+ "<authentication enabled=\"true\"><forms enabled=\"true\"><web loginUrl=\"~/Login.aspx\" defaultUrl=\"~/Default.aspx\" /></forms></authentication>"
				+ "</sequence.engine>"
				+ "<system.web><authentication mode=\"None\" /><customErrors mode=\"Off\" /><compilation debug=\"true\" batch=\"false\" /><sessionState mode=\"InProc\" />"
				+ "<httpModules><add name=\"WorkflowEngine\" type=\"SelleZo.Sequence.Web.WorkflowEngineHttpModule, SelleZo.Sequence.Web\" />"
				+ "<add name=\"SequenceAuthentication\" type=\"SelleZo.Sequence.Web.AuthenticationModule, SelleZo.Sequence.Web\" /></httpModules>"
				+ "</system.web>");
		}

		/// <summary>
		/// A GET as a browser sends it; a user name and password ("alice:secret") sign it in.
		/// </summary>
		public Exchange Get(string pathAndQuery, string user)
		{
			var exchange = TestSites.Request("GET", pathAndQuery);
			if (user != null)
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>(PortalRequestUserProvider.Header, user));
			return Probe.Send(exchange);
		}

		public void Dispose()
		{
			Probe.Close();
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// Runs inside <see cref="StudioSite"/>'s domain: passes requests to ASP.NET as XspLite does, and
	/// runs a page of the site as its class, with the request it expects, for a developer of the
	/// studio, over the engine the web module started.
	/// </summary>
	public sealed class StudioProbe : SiteProbe
	{
		static readonly TestUser Developer = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice Lee", FirstName = "Alice", LastName = "Lee", IsAdministrator = true, IsDeveloper = true };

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
		public void TheSolutionDashboardNamesTheStoredSolution()
		{
			Guid solutionId = site.Probe.AddSolution("Customer onboarding");

			string page = site.Probe.ProcessPage("~/Administration/SolutionDashboard.aspx", "SolutionId=" + solutionId);

			Assert.Contains("<span id=\"solutionNameLabel\" title=\"Customer onboarding\">Customer onboarding</span>", page);
			Assert.Contains("<span id=\"SolutionIdLabel\">ID: " + solutionId + "</span>", page);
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
