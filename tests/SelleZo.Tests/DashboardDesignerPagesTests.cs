using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;
using DataColumn = SelleZo.Sequence.Analytics.DataColumn;

namespace SelleZo.Tests
{
	/// <summary>
	/// The studio's site over the stores of <see cref="AnalyticsStudioSite"/> (the workflow space's dashboards) and
	/// the administration store, whose open instances the workflow space's overview page counts.
	/// </summary>
	public sealed class DashboardDesignerStudioSite : StudioTestSite<StudioProbe>
	{
		public DashboardDesignerStudioSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity))
				+ "\" extensionTypes=\"" + typeof(WorkflowSpaceDashboardExtension).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryAdministrationDataProvider).AssemblyQualifiedName + "\" />")
		{
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>
		/// Saves a workflow and gives its space the dashboards named, each with the data view column Amount; returns
		/// the space's id, then the dashboards' ids.
		/// </summary>
		public Guid[] AddDashboards(string workflow, params string[] names)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			WorkflowSpace space = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(AddWorkflow(workflow)).Space;
			var dashboards = names.Select(name => new Dashboard { Name = name }).ToArray();
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
			using (WorkflowEditContext context = engine.GetServiceWithCheck<IWorkflowDesignService>().RequestEditContext(space))
			{
				foreach (Dashboard dashboard in dashboards)
				{
					dashboard.DataView.Columns.Add(new DataColumn { Name = "Amount", Type = DbType.Decimal, Visible = true });
					((WorkflowSpace)context.RootWorkflowElement).Extensions.Find<IWorkflowSpaceDashboardExtension>().Dashboards.Add(dashboard);
				}
				context.SubmitChanges();
			}
			return new[] { space.Id }.Concat(dashboards.Select(d => d.Id)).ToArray();
		}

		/// <summary>
		/// The space's dashboard read back through the workflow space, as "name: data view columns, data model type".
		/// </summary>
		public string StoredDashboard(Guid spaceId, Guid dashboardId)
		{
			Dashboard dashboard = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflowSpace(spaceId)
				.Extensions.Find<IWorkflowSpaceDashboardExtension>().Dashboards.Single(d => d.Id == dashboardId);
			return dashboard.Name + ": " + string.Join(" ", dashboard.DataView.Columns.Select(c => c.Name)) + ", " + dashboard.DataModel.GetType().Name;
		}
	}

	/// <summary>
	/// The dashboard designer (027) as the studio reaches it: the workflow space's overview page lists its dashboards
	/// through the dashboard part, whose Edit opens ~/Web/UI/Analytics/Default.aspx for the space and the dashboard,
	/// whose document window holds the dashboard editor with its tabs.
	/// </summary>
	public class DashboardDesignerPagesTests : IClassFixture<DashboardDesignerStudioSite>
	{
		const string Designer = "~/Web/UI/Analytics/Default.aspx";
		readonly DashboardDesignerStudioSite site;

		public DashboardDesignerPagesTests(DashboardDesignerStudioSite site)
		{
			this.site = site;
		}

		static string Query(Guid[] ids)
		{
			return "workflowSpaceId=" + ids[0] + "&dashboardId=" + ids[1] + "&dtewindow=DashboardWindow";
		}

		/// <summary>The page posted back by a click on the link of the tab strip's tab of the index.</summary>
		static string ClickTab(string html, int index)
		{
			string target = Regex.Match(html, "__doPostBack\\((?:'|&#39;)([^'&]*DashboardMenuTabStrip)(?:'|&#39;),(?:'|&#39;)" + index).Groups[1].Value;
			Assert.NotEqual("", target);
			return Regex.Replace(TestSites.PostBack(html), "(^|&)__EVENT(TARGET|ARGUMENT)=[^&]*", "") + "&__EVENTTARGET=" + Uri.EscapeDataString(target) + "&__EVENTARGUMENT=" + index;
		}

		/// <summary>Whether the multi page writes the page view of the ID hidden.</summary>
		static bool Hidden(string html, string pageViewId)
		{
			Assert.Matches("id=\"[^\"]*" + pageViewId + "\"", html);
			return Regex.IsMatch(html, "<div style=\"display:none;\">\\s*<[a-z]+ id=\"[^\"]*" + pageViewId + "\"");
		}

		[Fact]
		public void TheWorkflowSpacesOverviewListsItsDashboards()
		{
			Guid[] ids = site.Probe.AddDashboards("Purchases", "Spend", "Suppliers");

			string page = site.Probe.ProcessPage("~/Administration/WorkflowSpaceDashboard.aspx", "WorkflowSpaceId=" + ids[0]);

			Assert.Contains(">Spend</span>", page);
			Assert.Contains(">Suppliers</span>", page);
			Assert.Contains("Default.aspx?workflowSpaceId=" + ids[0] + "&amp;dashboardId=" + ids[1], page);
		}

		[Fact]
		public void TheDesignerShowsTheEditorsTabsAndTheFiltersTabShowsTheFiltersPage()
		{
			Guid[] ids = site.Probe.AddDashboards("Invoices", "Overdue");

			string page = site.Probe.ProcessPage(Designer, Query(ids));

			string[] tabs = Regex.Matches(page, "<a class=\"rtsLink[^\"]*\"[^>]*>([^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(new[] { "Data View", "Filters", "Dimensions", "KPIs", "Visuals" }, tabs);
			Assert.False(Hidden(page, "DataViewPage"));
			Assert.True(Hidden(page, "FiltersPage"));

			string filters = site.Probe.PostPage(Designer, Query(ids), ClickTab(page, 1));

			Assert.False(Hidden(filters, "FiltersPage"));
			Assert.True(Hidden(filters, "DataViewPage"));
			Assert.True(Hidden(filters, "VisualsPage"));
			Assert.Contains("<a class=\"rtsLink rtsSelected\"", filters);
		}

		[Fact]
		public void SavingFromTheDesignerStoresTheDashboardWithItsDataModel()
		{
			Guid[] ids = site.Probe.AddDashboards("Claims", "Claims");
			string page = site.Probe.ProcessPage(Designer, Query(ids));
			string name = Regex.Match(page, "name=\"([^\"]*\\$DashboardNameHidden)\"").Groups[1].Value;
			string save = Regex.Match(page, "name=\"([^\"]*\\$SaveButton)\"").Groups[1].Value;

			site.Probe.PostPage(Designer, Query(ids), TestSites.PostBack(page, name + "=Open%20claims", save + "=Save"));

			Assert.Equal("Open claims: Amount, EntityDataModel", site.Probe.StoredDashboard(ids[0], ids[1]));
		}
	}
}
