using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Tests.Persistence;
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
			: base("", "<add type=\"SelleZo.Tests.Persistence.MemoryDefinitionDataProvider, SelleZo.Tests.Persistence\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryObsDataProvider, SelleZo.Tests.Persistence\" users=\"7:alice:secret:Alice:Lee;8:bob:secret:Bob:Ray\" groups=\"1:Head office:0;2:Sales:1\" roles=\"1:Approver\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryAuthorizationDataProvider, SelleZo.Tests.Persistence\" />")
		{
		}
	}

	/// <summary>Runs inside <see cref="OrganizationStudioSite"/>'s domain: the studio's pages for a developer.</summary>
	public sealed class OrganizationStudioProbe : SiteProbe
	{
		internal static readonly Guid OfficeCalendarId = new Guid("3c1e7b2a-5d4f-4e8a-9b6c-0f2d1a3e5c77");
		static readonly TestUser Developer = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice Lee", FirstName = "Alice", LastName = "Lee", IsAdministrator = true, IsDeveloper = true };

		/// <summary>The models' tables, under the data sources' ids, before the site's engine starts (and reads them).</summary>
		public OrganizationStudioProbe()
		{
			Add("f7fa5242-3422-4b64-a445-25db3baad76d", "ViewEmployees", "fldEmployeeId:int fldEmpName fldEmpLastName fldFullName fldEmail fldGroup:int fldIsGroupManager:bool fldRoles",
				new object[] { 7, "Alice", "Lee", "Alice Lee", "alice@example.com", 2, false, "Approver" },
				new object[] { 8, "Bob", "Ray", "Bob Ray", "bob@example.com", 1, true, "" });
			Add("ea431d66-c1e9-43b1-b5e1-009ad26f6a54", "ViewActiveEmployees", "fldEmployeeId:int fldFullName fldEmail",
				new object[] { 7, "Alice Lee", "alice@example.com" }, new object[] { 8, "Bob Ray", "bob@example.com" });
			Add("358ff7c6-325b-4865-a699-794a9c072ea7", "ViewOrganizations", "fldId:int fldName fldPath",
				new object[] { 1, "Head office", "Head office" }, new object[] { 2, "Sales", "Head office/Sales" });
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
	}
}
