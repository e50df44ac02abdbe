using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site hosted as <see cref="StudioSite"/> hosts it, over the tests' organisation store (the
	/// users alice and bob, the group Head office with its Sales, the role Approver) and, in the tests' memory system
	/// tables, the rows the organisation's shipped system data models (033's sys:Employees, sys:Organizations,
	/// sys:Calendars) read: alice in Sales, bob in Head office, the two groups, two calendars.
	/// </summary>
	public sealed class OrganizationStudioSite : StudioTestSite<OrganizationStudioProbe>
	{
		public OrganizationStudioSite()
			: base("", "<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(MessageActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" tables=\"tblMessageBehaviorTypes:" + MessageBehaviorType.TableDataSourceGuid + ";tblMessageTemplates:7cea03cd-a117-4de0-98cd-0dcf24c9ea67\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee;8:bob:secret:Bob:Ray\" groups=\"1:Head office:0;2:Sales:1\" roles=\"1:Approver\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
		}
	}

	/// <summary>Runs inside <see cref="OrganizationStudioSite"/>'s domain: the studio's pages for a developer.</summary>
	public sealed class OrganizationStudioProbe : SiteProbe
	{
		internal static readonly Guid OfficeCalendarId = new Guid("3c1e7b2a-5d4f-4e8a-9b6c-0f2d1a3e5c77");
		static readonly TestUser Developer = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice Lee", FirstName = "Alice", LastName = "Lee", IsAdministrator = true, IsDeveloper = true };
		readonly System.Web.SessionState.SessionStateItemCollection session = new System.Web.SessionState.SessionStateItemCollection();

		/// <summary>The models' tables, under the data sources' ids, before the site's engine starts (and reads them).</summary>
		public OrganizationStudioProbe()
		{
			Add("f7fa5242-3422-4b64-a445-25db3baad76d", "ViewEmployees", "fldEmployeeId:int fldEmpName fldEmpLastName fldFullName fldEmail fldGroup:int fldIsGroupManager:bool fldRoles",
				new object[] { 7, "Alice", "Lee", "Alice Lee", "alice@example.com", 2, false, "Approver" },
				new object[] { 8, "Bob", "Ray", "Bob Ray", "bob@example.com", 1, true, "" });
			Add("ea431d66-c1e9-43b1-b5e1-009ad26f6a54", "ViewActiveEmployees", "fldEmployeeId:int fldFullName fldEmail",
				new object[] { 7, "Alice Lee", "alice@example.com" }, new object[] { 8, "Bob Ray", "bob@example.com" });
			Add("e25efe56-2d25-4188-93dc-be0056eeeddb", "tblEmployeeTitle", "fldID:int fldTitleDesc", new object[] { 1, "Approver" });
			Add("358ff7c6-325b-4865-a699-794a9c072ea7", "ViewOrganizations", "fldId:int fldName fldPath",
				new object[] { 1, "Head office", "Head office" }, new object[] { 2, "Sales", "Head office/Sales" });
			Add("80cabd56-6bcc-4c16-82b3-225748e88bf3", "tblADDomains", "fldId:guid fldDomainName fldIsAzureDomain:bool",
				new object[] { new Guid("0d5e2f61-7a3c-4b8e-9f14-2c6a8b0e4d37"), "corp.example", false });
			Add("515c3182-c489-45ad-891b-0277262fe635", "tblADFilters", "fldId:int fldADDomainId:guid fldLDAPPath fldFilter fldAzureUserFilter fldAzureGroupFilter fldAzureParentGroupId:guid",
				new object[] { 1, new Guid("0d5e2f61-7a3c-4b8e-9f14-2c6a8b0e4d37"), "LDAP://dc1.corp.example/OU=Staff", "(objectClass=user)", null, null, null });
			Add("79792e57-6205-4617-9c92-3807122765ea", "tblCalendars", "fldGuid:guid fldName",
				new object[] { new Guid("64671F30-5B21-4DC2-A897-CA381063803F"), "Default" }, new object[] { OfficeCalendarId, "Office" });
		}

		static void Add(string id, string name, string columns, params object[][] rows)
		{
			var table = new DataTable(name);
			foreach (string[] column in columns.Split(' ').Select(c => c.Split(':')))
				table.Columns.Add(column[0], column.Length == 1 ? typeof(string) : column[1] == "int" ? typeof(int) : column[1] == "bool" ? typeof(bool) : typeof(Guid));
			table.PrimaryKey = new[] { table.Columns[0] };
			foreach (object[] row in rows)
				table.Rows.Add(row);
			MemorySystemDataSourceProvider.Tables[new Guid(id)] = table;
		}

		public string ProcessPage(string virtualPath, string query)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), false);
		}

		public string PostPage(string virtualPath, string query, string form)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), false, form);
		}

		/// <summary>The page in the developer's session, with a GET of the query given or a POST of the form given.</summary>
		public string ProcessPageInSession(string virtualPath, string query, string form)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), true, form, session);
		}

		/// <summary>Saves a workflow whose step "Notify" sends a message; returns the message wizard's query for the step.</summary>
		public string AddMessageWorkflow(string name)
		{
			var step = new MessageActivity { Name = "Notify" };
			Workflow workflow = TestWorkflows.Flow(name, step);
			workflow.Diagrams.Add(new WorkflowDiagram());
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
			return "workflowId=" + workflow.Id + "&activityId=" + step.Id;
		}

		/// <summary>The roles given in the group, as "user id:role id", read through the organisation service.</summary>
		public string[] RoleAssignments(int groupId)
		{
			return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>().GetRoleAssignmentsForGroup(groupId).Select(a => a.UserId + ":" + a.TitleId).ToArray();
		}

		/// <summary>The group's calendar, read through the organisation service.</summary>
		public Guid GroupCalendar(int groupId)
		{
			return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>().GetGroupById(groupId).CalendarId;
		}
	}

	/// <summary>
	/// 039's organisation pages of the design web on the organisation's shipped system data models (033).
	/// </summary>
	public class OrganizationModelsTests : IClassFixture<OrganizationStudioSite>
	{
		readonly OrganizationStudioProbe probe;

		public OrganizationModelsTests(OrganizationStudioSite site)
		{
			probe = site.Probe;
		}

		[Fact]
		public void AGroupsEmployeesPageListsTheEmployeesOfThatGroupOnly()
		{
			string page = probe.ProcessPage("~/Web/UI/Obs/OrganizationTree/EmployeesInGroup.aspx", "GroupId=2");

			Assert.Contains("<td>Lee</td><td>Alice</td><td>alice@example.com</td>", page);
			Assert.DoesNotContain("Bob", page);
		}

		[Fact]
		public void AGroupSavedThroughItsPropertiesKeepsTheCalendarChosenInItsCombo()
		{
			const string Edit = "~/Web/UI/Obs/EditGroup.aspx";
			string page = probe.ProcessPage(Edit, "GroupId=2");
			Assert.Contains("<option value=\"" + OrganizationStudioProbe.OfficeCalendarId + "\">", page);

			string combo = Regex.Match(page, "name=\"([^\"]*CalendarComboBox)\"").Groups[1].Value;
			string save = Regex.Match(page, "name=\"([^\"]*SaveButton)\"").Groups[1].Value;
			probe.PostPage(Edit, "GroupId=2", DesignWebPages.PostBack(page, Uri.EscapeDataString(combo) + "=" + OrganizationStudioProbe.OfficeCalendarId, Uri.EscapeDataString(save) + "=Save"));

			Assert.Equal(OrganizationStudioProbe.OfficeCalendarId, probe.GroupCalendar(2));
		}

		[Fact]
		public void TheMessageWizardsUserEditorListsTheActiveEmployeesAndItsGroupEditorTheOrganisations()
		{
			const string Wizard = "~/Web/UI/Messaging/MessageWizard.aspx";
			string query = probe.AddMessageWorkflow("Order notice");
			string page = probe.ProcessPageInSession(Wizard, query, null);

			// The add button's menu items, posted as their client script does: each opens the grid's insert row with its editor.
			string users = probe.ProcessPageInSession(Wizard, query, DesignWebPages.PostBack(page, "__EVENTTARGET=" + Uri.EscapeDataString(Name(page, "UserRecipientItem")), Uri.EscapeDataString(Name(page, "AddRecipientButtonId")) + "=1"));
			Assert.Contains("<option value=\"Bob Ray\">", users);
			string groups = probe.ProcessPageInSession(Wizard, query, DesignWebPages.PostBack(page, "__EVENTTARGET=" + Uri.EscapeDataString(Name(page, "GroupRecipientItem")), Uri.EscapeDataString(Name(page, "AddRecipientButtonId")) + "=1"));
			Assert.Contains("<option value=\"Sales\">", groups);
		}

		[Fact]
		public void TheDirectoryConnectionWizardListsTheStoredDomains()
		{
			string page = probe.ProcessPage("~/Web/UI/ActiveDirectory/ADConnectionWizard.aspx", "");

			Assert.Contains("<td>corp.example</td>", page);
			Assert.Contains("On Premises", page);
		}

		/// <summary>The full name of the page's field, or of the link it posts back, that ends with the id given.</summary>
		static string Name(string page, string id)
		{
			return Regex.Match(page, "(?:name=\"|__doPostBack\\(&#39;)([^\"&]*\\$" + id + ")[\"&]").Groups[1].Value;
		}
	}
}
