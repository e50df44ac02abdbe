using System;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The studio's site over the tests' stores of <see cref="StudioServicesSite"/> and the system database stand-in's access control
	/// store, which starts with the role Viewers.
	/// </summary>
	public sealed class SecurityRolesSite : StudioTestSite<StudioServicesProbe>
	{
		public SecurityRolesSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0;2:Sales:1\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" tables=\"ViewOrganizations:358ff7c6-325b-4865-a699-794a9c072ea7\" />"
				+ "<add type=\"SystemDatabase.MemoryAccessControlDataProvider, SystemDatabase\" roles=\"1:" + AccessControlActivitiesTests.ViewersId + ":Viewers\" />")
		{
		}
	}

	public sealed partial class StudioServicesProbe
	{
		/// <summary>The names of the workflow space's roles (workflow runtime module) given to everyone, read through the access control service.</summary>
		public string[] EveryoneRoles(Guid spaceId)
		{
			return As(engine =>
			{
				ResourceSecurity resource = engine.GetServiceWithCheck<IAccessControlService>().GetResourceSecurity(SecurityRolesListTests.WorkflowModule, new ResourceId<Guid>(spaceId));
				return resource.Roles.Where(r => resource.RoleBindings[r.InternalId].Any(b => b is EveryonePrincipalReference)).Select(r => r.Name).ToArray();
			});
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>
		/// 077's parameter editor (its markup) on a page of its own, editing a query string parameter; returns what it wrote.
		/// </summary>
		public string EditAQueryStringParameter()
		{
			var page = new ControlPage("~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/Parameters/ParameterEditor.ascx", null);
			page.InitComplete += delegate { ((SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters.ParameterEditor)page.Part).Parameter = new System.Web.UI.WebControls.QueryStringParameter("id", "id"); };
			return Run(page, "", null);
		}
	}

	/// <summary>
	/// 039's security roles list (its markup in the studio's site) on a workflow's security roles page, and 022's
	/// grid's bound columns after a postback that doesn't rebind the grid.
	/// </summary>
	public class SecurityRolesListTests : IClassFixture<SecurityRolesSite>
	{
		internal static readonly Guid WorkflowModule = new Guid("c1f6a78e-2004-4001-a7dd-c5e5ff315d9b");
		const string Roles = "~/Web/UI/Security/SecurityWorkflowRoles.aspx";
		const string Form = "application/x-www-form-urlencoded";
		readonly SecurityRolesSite site;

		public SecurityRolesListTests(SecurityRolesSite site)
		{
			this.site = site;
		}

		[Fact]
		public void AWorkflowsRolesPageListsItsRolesWithTheEveryoneBoxAndTheAssignButtonAndTickingEveryoneStoresIt()
		{
			Guid spaceId = Guid.Parse(site.Probe.Space(site.Probe.AddWorkflow("Holiday request"))[0]);
			string query = "ModuleId=" + WorkflowModule + "&ComponentName=SelleZo.Sequence.WorkflowRuntime&workflowSpaceId=" + spaceId;

			string page = site.Probe.ProcessPage(Roles, query);
			Assert.Contains("<td>Viewers</td><td class=\"noPopulated\">No</td>", page);
			// The row's assign button opens the role's assignments.
			Assert.Matches("<input type=\"image\" name=\"[^\"]*EditButton\"[^>]*RoleAssignmentsContainer.aspx", page);

			// The row's Everyone box ticked, as its automatic postback sends it.
			string box = Regex.Match(page, "<input id=\"[^\"]*\" type=\"checkbox\" name=\"([^\"]*EveryOneChk)\"").Groups[1].Value;
			string ticked = site.Probe.ProcessPage(Roles, query, DesignWebPages.PostBack(page, "__EVENTTARGET=" + Uri.EscapeDataString(box), Uri.EscapeDataString(box) + "=on"), Form);

			Assert.Equal(new[] { "Viewers" }, site.Probe.EveryoneRoles(spaceId));
			Assert.Contains("<td>Viewers</td><td>Yes</td>", ticked);
		}

		[Fact]
		public void AGridsBoundColumnsShowTheirTextAgainAfterAPostBackThatDoesNotRebindIt()
		{
			const string grid = "~/Web/UI/Obs/GroupWorkflowPermission.aspx";
			site.Probe.AddGroupPermission(site.Probe.AddWorkflow("Expense claim"), 2);
			string page = site.Probe.ProcessPage(grid, "GroupId=2");

			string after = site.Probe.ProcessPage(grid, "GroupId=2", DesignWebPages.PostBack(page), Form);

			Assert.Contains("<td>Expense claim</td><td>Read</td>", after);
		}
	}

	/// <summary>077's parameter editor, whose type combo lists the types of its embedded ParameterTypes.xml.</summary>
	public class ParameterEditorTests : IClassFixture<AnalyticsStudioSite>
	{
		readonly AnalyticsStudioSite site;

		public ParameterEditorTests(AnalyticsStudioSite site)
		{
			this.site = site;
		}

		[Fact]
		public void TheEditorsComboListsTheParameterTypesAndSelectsTheEditedOnes()
		{
			string html = site.Probe.EditAQueryStringParameter();

			string[] types = Regex.Matches(html, "<option value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(new[] { "Parameter", "ControlParameter", "FormParameter", "QueryStringParameter", "CookieParameter", "SessionParameter", "ProfileParameter", "ExpressionParameter", "TemplateControlParameter" },
				types.Select(t => Type.GetType(t, true).Name));
			Assert.Contains(typeof(System.Web.UI.WebControls.QueryStringParameter).AssemblyQualifiedName + "\" selected=\"selected\">", html);
		}
	}
}
