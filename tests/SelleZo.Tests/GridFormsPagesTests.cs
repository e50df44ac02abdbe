using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Tests.Persistence;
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
			: base("", "<add type=\"SelleZo.Tests.Persistence.MemoryDefinitionDataProvider, SelleZo.Tests.Persistence\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryObsDataProvider, SelleZo.Tests.Persistence\" users=\"7:alice:secret:Alice:Lee;8:bob:secret:Bob:Ray\" groups=\"1:Head office:0;2:Sales:1\" roles=\"1:Approver\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryAuthorizationDataProvider, SelleZo.Tests.Persistence\" />")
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

		/// <summary>The page of the virtual path processed for the developer with a GET of the query, or a POST of the form given.</summary>
		public string ProcessPage(string virtualPath, string query, string form = null)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), false, form);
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
		public void Scratch()
		{
			Guid workflowId = site.Probe.AddWorkflow("Leave request");
			string query = "workflowId=" + workflowId + "&EntityType=User";
			string page = site.Probe.ProcessPage(Editor, query);
			File.WriteAllText("/tmp/i60/p1.html", page);
		}

		[Fact]
		public void Scratch2()
		{
			string page = site.Probe.ProcessPage("~/Web/UI/Obs/OrganizationTree/RolesInGroup.aspx", "GroupId=2");
			File.WriteAllText("/tmp/i60/r1.html", page);
			page = site.Probe.ProcessPage("~/Web/UI/Obs/OrganizationTree/RolesInGroup.aspx", "GroupId=2", DesignWebPages.PostBack(page, "__EVENTTARGET=ctl00%24content%24addEmployeeLink", "__EVENTARGUMENT="));
			File.WriteAllText("/tmp/i60/r2.html", page);
		}
	}
}
