using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site hosted as <see cref="StudioSite"/> hosts it, over the tests' organisation store (alice in
	/// no group yet, bob, the groups Head office and Sales) and, in the tests' memory system tables, the rows the shipped
	/// sys:Employees reads: alice in Sales, bob in Head office, both active.
	/// </summary>
	public sealed class GridFormsStudioSite : StudioTestSite<GridFormsStudioProbe>
	{
		public GridFormsStudioSite()
			: base("", "<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee;8:bob:secret:Bob:Ray\" groups=\"1:Head office:0;2:Sales:1\" roles=\"1:Approver\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
		}
	}

	/// <summary>Runs inside <see cref="GridFormsStudioSite"/>'s domain: the studio's pages and services for a developer (alice).</summary>
	public sealed class GridFormsStudioProbe : SiteProbe
	{
		static readonly TestUser Developer = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice Lee", FirstName = "Alice", LastName = "Lee", IsAdministrator = true, IsDeveloper = true };

		/// <summary>The employees' rows under the data sources' ids of sys:Employees, before the site's engine starts.</summary>
		public GridFormsStudioProbe()
		{
			var employees = new DataTable("ViewEmployees") { Columns = { { "fldEmployeeId", typeof(int) }, "fldEmpName", "fldEmpLastName", "fldFullName", "fldEmail", { "fldGroup", typeof(int) }, { "fldIsGroupManager", typeof(bool) }, "fldRoles" } };
			employees.PrimaryKey = new[] { employees.Columns[0] };
			employees.Rows.Add(7, "Alice", "Lee", "Alice Lee", "alice@example.com", 2, false, "");
			employees.Rows.Add(8, "Bob", "Ray", "Bob Ray", "bob@example.com", 1, false, "");
			var active = new DataTable("ViewActiveEmployees") { Columns = { { "fldEmployeeId", typeof(int) }, "fldFullName", "fldEmail" } };
			active.PrimaryKey = new[] { active.Columns[0] };
			active.Rows.Add(7, "Alice Lee", "alice@example.com");
			active.Rows.Add(8, "Bob Ray", "bob@example.com");
			MemorySystemDataSourceProvider.Tables[new Guid("f7fa5242-3422-4b64-a445-25db3baad76d")] = employees;
			MemorySystemDataSourceProvider.Tables[new Guid("ea431d66-c1e9-43b1-b5e1-009ad26f6a54")] = active;
		}

		static T As<T>(Func<IWorkflowEngine, T> job)
		{
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				return job(WorkflowEngineHttpModule.Engine);
		}

		public Guid AddWorkflow(string name)
		{
			Workflow workflow = TestWorkflows.Flow(name);
			return As(engine => { engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow); return workflow.Id; });
		}

		/// <summary>The user names of the group's members, read through the organisation service.</summary>
		public string[] Members(int groupId)
		{
			return As(engine => engine.GetServiceWithCheck<IObsService>().GetMembers(groupId).OfType<User>().Select(u => u.UserName).ToArray());
		}

		/// <summary>The page of the virtual path processed for the developer, in a session, with a GET of the query or a POST of the form given.</summary>
		public string ProcessPage(string virtualPath, string query, string form = null)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), true, form);
		}
	}

	/// <summary>
	/// Pages of the studio whose grids rebind on the data source the page gives them and build the edit forms the pages
	/// declare: the workflow permission editor's user picker, a group's roles page.
	/// </summary>
	public class GridFormsPagesTests : IClassFixture<GridFormsStudioSite>
	{
		const string Editor = "~/Web/UI/Security/WorkflowPermissionEditor.aspx";
		readonly GridFormsStudioSite site;

		public GridFormsPagesTests(GridFormsStudioSite site)
		{
			this.site = site;
		}

		[Fact]
		public void AUserAddedBesideAnotherThroughThePickerShowsBothInItsGridAndRemovingOneLeavesTheOther()
		{
			string query = "workflowId=" + site.Probe.AddWorkflow("Leave request") + "&EntityType=User";
			string page = site.Probe.ProcessPage(Editor, query);

			// Each user chosen in the search box as the browser posts its choice.
			page = site.Probe.ProcessPage(Editor, query, Choose(page, "Alice Lee", "alice@example.com"));
			page = site.Probe.ProcessPage(Editor, query, Choose(page, "Bob Ray", "bob@example.com"));
			Assert.Equal(new[] { "Alice Lee", "Bob Ray" }, Users(page));

			// Alice's remove image clicked.
			string remove = Regex.Matches(page, "name=\"([^\"]*DeleteImageButton)\"").Cast<Match>().First().Groups[1].Value;
			page = site.Probe.ProcessPage(Editor, query, DesignWebPages.PostBack(page, remove + ".x=4", remove + ".y=4"));
			Assert.Equal(new[] { "Bob Ray" }, Users(page));
		}

		/// <summary>The page posted back with the user chosen in the picker's search box.</summary>
		static string Choose(string page, string name, string email)
		{
			string box = Regex.Match(page, "name=\"([^\"]*UserSearchBox)\"").Groups[1].Value;
			return DesignWebPages.PostBack(page, "__EVENTTARGET=" + Uri.EscapeDataString(box), "__EVENTARGUMENT=", Uri.EscapeDataString(box) + "=" + Uri.EscapeDataString(name),
				box.Replace('$', '_') + "_SelectedItemDescription=" + Uri.EscapeDataString(email));
		}

		/// <summary>The names in the picker's grid.</summary>
		static string[] Users(string page)
		{
			return Regex.Matches(page, "<span id=\"[^\"]*UserGrid[^\"]*_NameLabel\"[^>]*>([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		/// <summary>Both studios' roles pages: 039's for Sales (bob, in Head office, is not in it), 002's for Head office (alice, in Sales, is not).</summary>
		[Theory]
		[InlineData("~/Web/UI/Obs/OrganizationTree/RolesInGroup.aspx", 2, 8, "bob")]
		[InlineData("~/Tables/OrgTree/ResAdmin/RolesInGroup.aspx", 1, 7, "alice")]
		public void AnEmployeeNotInTheGroupIsChosenInTheInsertFormAndAddedToTheGroup(string roles, int groupId, int employeeId, string userName)
		{
			string query = "GroupId=" + groupId;
			string page = site.Probe.ProcessPage(roles, query);

			page = site.Probe.ProcessPage(roles, query, DesignWebPages.PostBack(page, "__EVENTTARGET=ctl00%24content%24addEmployeeLink", "__EVENTARGUMENT="));
			string combo = Regex.Match(page, "<select name=\"([^\"]*cmbEmployees)\"").Groups[1].Value;
			Assert.Equal(new[] { employeeId.ToString() }, Regex.Matches(page, "<option value=\"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));

			string insert = Regex.Match(page, "name=\"([^\"]*InsertButton)\"").Groups[1].Value;
			site.Probe.ProcessPage(roles, query, DesignWebPages.PostBack(page, Uri.EscapeDataString(combo) + "=" + employeeId, Uri.EscapeDataString(insert) + "=Insert"));

			Assert.Equal(new[] { userName }, site.Probe.Members(groupId));
		}
	}
}
