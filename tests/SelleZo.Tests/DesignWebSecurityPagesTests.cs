using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Text.RegularExpressions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	static class DesignWebPages
	{
		/// <summary>
		/// The page's form posted back with its hidden fields and the fields given (which replace hidden ones of
		/// the same name).
		/// </summary>
		internal static string PostBack(string page, params string[] fields)
		{
			var names = fields.Select(f => f.Split('=')[0]).ToList();
			return string.Join("&", TestSites.PostBack(page).Split('&').Where(f => !names.Contains(f.Split('=')[0])).Concat(fields));
		}
	}

	/// <summary>
	/// 039's permission pages of the design web in the studio's site, over the tests' authorization store.
	/// </summary>
	public class DesignWebPermissionPagesTests : IClassFixture<StudioServicesSite>
	{
		const string Grid = "~/Web/UI/Obs/GroupWorkflowPermission.aspx";
		readonly StudioServicesSite site;

		public DesignWebPermissionPagesTests(StudioServicesSite site)
		{
			this.site = site;
		}

		[Fact]
		public void TheWorkflowPermissionEditorOpensAStoredWorkflowsGroupPermission()
		{
			Guid workflowId = site.Probe.AddWorkflow("Invoice approval");
			Guid permissionId = site.Probe.AddGroupPermission(workflowId, 2);

			string page = site.Probe.ProcessPage("~/Web/UI/Security/WorkflowPermissionEditor.aspx", "workflowId=" + workflowId + "&permissionId=" + permissionId + "&EntityType=ProcessRole&Name=Requestor");

			Assert.Contains("Edit Permission - Requestor", page);
			Assert.Contains("<option selected=\"selected\" value=\"1\">Read</option>", page);
		}

		[Fact]
		public void TheGroupsPermissionGridListsAStoredPermissionAndItsDeleteCommandRemovesIt()
		{
			Guid workflowId = site.Probe.AddWorkflow("Purchase order");
			site.Probe.AddGroupPermission(workflowId, 3);

			string page = site.Probe.ProcessPage(Grid, "GroupId=3");
			Assert.Contains("<td>Purchase order</td><td>Read</td>", page);

			// The row's remove image posted back as a browser clicks it.
			string remove = Regex.Match(page, "name=\"([^\"]*RemovePermissionButton)\"").Groups[1].Value;
			string after = site.Probe.ProcessPage(Grid, "GroupId=3", DesignWebPages.PostBack(page, remove + ".x=4", remove + ".y=4"), "application/x-www-form-urlencoded");

			Assert.Equal(0, site.Probe.CountWorkflowPermissions(workflowId));
			Assert.DoesNotContain("Purchase order", after);
		}

		[Fact]
		public void TheTablePermissionsPageOpensWithItsAddLinkForTheTable()
		{
			string page = site.Probe.ProcessPage("~/Web/UI/Security/TablePermissions.aspx", "queryPath=sys:WebServices/WebServiceListeners");

			Assert.Contains("TablePermissionEditor.aspx?", page);
		}

		/// <summary>
		/// The table permission grid's access filter, bound to the access texts, keeps them: its filter button and
		/// the restore of its checks match on them.
		/// </summary>
		[Fact]
		public void TheTablePermissionAccessFilterKeepsTheTextsItsItemsAreBoundTo()
		{
			var grid = new SelleZo.Sequence.Design.Web.UI.Security.TablePermissionGrid();
			var filter = new SelleZo.Rad.Web.UI.RadComboBox { DataSource = new[] { "Read", "Read & Write" } };
			filter.ItemDataBound += (SelleZo.Rad.Web.UI.RadComboBoxItemEventHandler)Delegate.CreateDelegate(typeof(SelleZo.Rad.Web.UI.RadComboBoxItemEventHandler), grid,
				grid.GetType().GetMethod("OnPermissionAccessFilterComboBoxItemDataBound", BindingFlags.Instance | BindingFlags.NonPublic));

			filter.DataBind();

			Assert.Equal(new[] { "Read", "Read & Write" }, filter.Items.Cast<SelleZo.Rad.Web.UI.RadComboBoxItem>().Select(i => i.Text));
		}

		/// <summary>
		/// A table's write permission shows in the table permission grid under the access text its default filter
		/// lets through ("Read & Write").
		/// </summary>
		[Fact]
		public void ATablesWritePermissionHasTheAccessTextTheGridsFilterLetsThrough()
		{
			Type data = typeof(SelleZo.Sequence.Design.Web.UI.Security.TablePermissionGrid).Assembly.GetType("SelleZo.Sequence.Design.Web.UI.Security.PermissionData");
			object row = Activator.CreateInstance(data, new TablePermission { PermissionAccess = TablePermissionAccess.Write }, null);

			Assert.Equal("Read & Write", data.GetProperty("PermissionAccess").GetValue(row));
		}
	}

	/// <summary>
	/// 039's organisation pages of the design web in the studio's site, over the tests' organisation store (the group
	/// Sales, the role Approver) and the shipped employees model (sys:Employees) over the tests' rows, alice first.
	/// </summary>
	public class DesignWebOrganizationPagesTests : IClassFixture<OrganizationStudioSite>
	{
		const string AddRoles = "~/Web/UI/Obs/OrganizationTree/AddRolesInGroup.aspx";
		readonly OrganizationStudioSite site;

		public DesignWebOrganizationPagesTests(OrganizationStudioSite site)
		{
			this.site = site;
		}

		[Fact]
		public void AnEmployeeTransferredToTheSelectedListIsGivenTheCheckedRoleInTheGroup()
		{
			string page = site.Probe.ProcessPage(AddRoles, "GroupId=2");
			Assert.Contains("data-value=\"7\">Alice Lee (alice@example.com)</li>", page);

			// Alice moved to the selected employees as the list's transfer button posts it back.
			page = site.Probe.PostPage(AddRoles, "GroupId=2", DesignWebPages.PostBack(page, "__EVENTTARGET=ctl00%24content%24AvailableEmployeesListBox", "__EVENTARGUMENT=Transfer%3A0"));
			Assert.Matches("(?s)id=\"ctl00_content_SelectedEmployeesListBox\".*<li class=\"rlbItem\" data-value=\"7\">Alice Lee", page);

			string saved = site.Probe.PostPage(AddRoles, "GroupId=2", DesignWebPages.PostBack(page, Approver, "ctl00%24content%24SaveRolesButton="));

			Assert.Equal(new[] { "7:1" }, site.Probe.RoleAssignments(2));
			Assert.Contains("window.location.href = '../OrganizationTree/EmployeesInGroup.aspx?GroupId=2';", saved);
		}

		[Fact]
		public void SavingWithNoEmployeeChosenIsRefusedByTheValidator()
		{
			string page = site.Probe.ProcessPage(AddRoles, "GroupId=1");

			string refused = site.Probe.PostPage(AddRoles, "GroupId=1", DesignWebPages.PostBack(page, Approver, "ctl00%24content%24SaveRolesButton="));

			Assert.Contains(">Select at least one employee.</span>", refused);
			Assert.DoesNotContain("window.location.href = '../", refused);
			Assert.Empty(site.Probe.RoleAssignments(1));
		}

		/// <summary>The role Approver's box checked.</summary>
		const string Approver = "ctl00%24content%24RolesListView%24ctl00%24RoleCheckBox=on";
	}
}
