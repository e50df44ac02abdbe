using System;
using System.Linq;
using System.Text.RegularExpressions;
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
	}
}
