using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site hosted as <see cref="StudioSite"/> hosts it, over an administration store that
	/// keeps the categories' names and levels (the system database stand-in's administration store).
	/// </summary>
	public sealed class StudioCategoriesSite : StudioTestSite<StudioProbe>
	{
		public StudioCategoriesSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryAdministrationDataProvider).AssemblyQualifiedName + "\" />")
		{
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>Adds a top category through the administration service; returns its id.</summary>
		public Guid AddTopCategory(string name)
		{
			Guid id = Guid.NewGuid();
			WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IAdministrationService>().AddCategory(id, name, "", Guid.Empty, 1);
			return id;
		}

		/// <summary>The names of the categories the administration service lists under the parent given.</summary>
		public string[] ChildCategories(Guid parentId)
		{
			var names = new List<string>();
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
			using (IDataReader reader = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IAdministrationService>().GetCategorySubTree(Developer.UserId, parentId, true))
				while (reader.Read())
					if ((int)reader["fldType"] == 1)
						names.Add((string)reader["fldName"]);
			return names.ToArray();
		}

		/// <summary>The category's stored name.</summary>
		public string CategoryName(Guid id)
		{
			using (IDataReader reader = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IAdministrationService>().GetCategory(id))
				return reader.Read() ? (string)reader["fldName"] : null;
		}
	}

	public class StudioCategoryPagesTests : IClassFixture<StudioCategoriesSite>
	{
		readonly StudioCategoriesSite site;

		public StudioCategoryPagesTests(StudioCategoriesSite site)
		{
			this.site = site;
		}

		[Fact]
		public void TheCreateButtonAddsAChildCategoryUnderTheStoredOne()
		{
			Guid parentId = site.Probe.AddTopCategory("Finance");
			const string page = "~/Administration/CreateChildCategory.aspx";
			string query = "categoryId=" + parentId;
			string form = site.Probe.ProcessPage(page, query);

			site.Probe.PostPage(page, query, TestSites.PostBack(form, Name(form, "NewCategoryNameTextBox") + "=Invoices", Name(form, "btnCreateChildCategory") + "=Create"));

			Assert.Equal(new[] { "Invoices" }, site.Probe.ChildCategories(parentId));
		}

		[Fact]
		public void TheCategoryDashboardsLengthValidatorRefusesANameOfMoreThan255Characters()
		{
			Guid id = site.Probe.AddTopCategory("Purchasing");
			const string page = "~/Administration/CategoryDashboard.aspx";
			string query = "categoryId=" + id;
			string dashboard = site.Probe.ProcessPageInSession(page, query, null);

			// The rename link's postback, as its href sends it.
			string form = TestSites.PostBack(dashboard, Name(dashboard, "categoryNameTextBox") + "=" + new string('x', 256));
			string posted = site.Probe.ProcessPageInSession(page, query, form.Replace("__EVENTTARGET=&", "__EVENTTARGET=closeEditCategoryNameImage&"));

			Assert.Contains("<span id=\"NewLengthValidator\" style=\"color:Red;\">The name can have at most 255 characters.</span>", posted);
			Assert.Equal("Purchasing", site.Probe.CategoryName(id));
		}

		/// <summary>The name a rendered input whose id ends with the id given posts under.</summary>
		static string Name(string page, string id)
		{
			return Regex.Match(page, "<input[^>]*name=\"([^\"]*" + id + ")\"").Groups[1].Value;
		}
	}

	public class StudioStartScreenTests : IClassFixture<StudioSite>
	{
		readonly StudioSite site;

		public StudioStartScreenTests(StudioSite site)
		{
			this.site = site;
		}

		[Fact]
		public void TheStartScreensSolutionsRootListsTheStoredSolutionOnItsExpandAfterAPostback()
		{
			site.Probe.AddSolution("Vendor onboarding");
			string page = site.Probe.ProcessPage("~/Default.aspx", "");
			Assert.DoesNotContain("Vendor onboarding", page);

			// The Solutions root's expand, posted back as the client does, with the page's view state and the tree's client state.
			string expanded = site.Probe.ProcessPage("~/Default.aspx", "__EVENTTARGET=administrationTree&__EVENTARGUMENT=Expand:1"
				+ "&__VIEWSTATE=" + Uri.EscapeDataString(Field(page, "__VIEWSTATE"))
				+ "&administrationTree_ClientState=" + Uri.EscapeDataString(HttpUtility.HtmlDecode(Field(page, "administrationTree_ClientState"))));

			Assert.Contains(">Vendor onboarding</span>", expanded);
		}

		static string Field(string page, string name)
		{
			return Regex.Match(page, "name=\"" + name + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;
		}
	}

	/// <summary>
	/// The design studio's site hosted as <see cref="StudioSite"/> hosts it, over the groups Head office and its Sales and
	/// the authorization store that keeps their workflow permissions.
	/// </summary>
	public sealed class StudioTablesSite : StudioTestSite<StudioProbe>
	{
		public StudioTablesSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0;2:Sales:1\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryAdministrationDataProvider).AssemblyQualifiedName + "\" />")
		{
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>Adds a public read permission of the group's on the workflow, propagated to its subgroups; returns its id.</summary>
		public Guid AddPropagatedGroupPermission(int groupId, Guid workflowId)
		{
			var permission = new Permission(workflowId, 0, groupId, ActivityPermissionAccess.Read, Guid.Empty, ProcessRole.Requestor, true, CascadeType.None, true);
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IAuthorizationService>().AddWorkflowPermission(permission);
			return permission.Id;
		}

		/// <summary>The stored permission, as "access propagated".</summary>
		public string GroupPermission(Guid id)
		{
			Permission permission = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IAuthorizationService2>().GetWorkflowPermission(id);
			return permission.PermissionAccess + " " + permission.IsEntireOrganization;
		}
	}

	public class StudioTablePagesTests : IClassFixture<StudioTablesSite>
	{
		readonly StudioTablesSite site;

		public StudioTablePagesTests(StudioTablesSite site)
		{
			this.site = site;
		}

		[Theory]
		[InlineData("~/Tables/OrgTree/ResAdmin/EditGroupPermissions.aspx")]
		[InlineData("~/Web/UI/Obs/EditGroupPermissions.aspx")]
		public void TheGroupPermissionPageKeepsThePropagationOfAPermissionWhoseAccessAloneChanges(string page)
		{
			Guid id = site.Probe.AddPropagatedGroupPermission(2, site.Probe.AddWorkflow("Purchase order"));
			string query = "GroupId=2&permissionId=" + id;
			string form = site.Probe.ProcessPageInSession(page, query, null);

			// The form as the browser posts it: the fields' values as rendered, a checked box's "on", the access changed.
			var fields = new List<string> { Uri.EscapeDataString("ctl00$content$AccessTypeComboBox") + "=Resubmit", Uri.EscapeDataString("ctl00$content$CascadeComboBox") + "=None",
				Uri.EscapeDataString("ctl00$content$PublicCheckBox") + "=on", Uri.EscapeDataString("ctl00$content$SaveButton") + "=Update" };
			if (form.Contains("name=\"ctl00$content$PropegateToSubGroupsCheckBox\" checked=\"checked\""))
				fields.Add(Uri.EscapeDataString("ctl00$content$PropegateToSubGroupsCheckBox") + "=on");
			site.Probe.ProcessPageInSession(page, query, TestSites.PostBack(form, fields.ToArray()));

			Assert.Equal("Resubmit True", site.Probe.GroupPermission(id));
		}
	}
}
