using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Web;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site as <see cref="MessagingStudioSite"/> hosts it (a definition store that knows the message
	/// step), with an administration store that lists the organisation's roles, which a recipient's row offers.
	/// </summary>
	public sealed class RecipientsStudioSite : StudioTestSite<StudioProbe>
	{
		public RecipientsStudioSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(MessageActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0\" roles=\"1:Manager\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryAdministrationDataProvider).AssemblyQualifiedName + "\" />")
		{
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>
		/// Stores a version of the workflow through the deployment service, its package exported as the workflow's
		/// package page exports one; returns the version's id.
		/// </summary>
		public int StoreWorkflowVersion(Guid workflowId, string name)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
			{
				var deployment = engine.GetServiceWithCheck<IDeploymentService>();
				string packageName = "WF_" + workflowId + "_Ver_" + name + ".zip";
				string folder = Directory.CreateDirectory(Path.Combine(HttpRuntime.AppDomainAppPath, "Shared Resources")).FullName;
				byte[] package = deployment.Export(deployment.CreateExportDefinitions(packageName, folder, workflowId));
				var version = new DeploymentVersion(name, workflowId, "", "", "", DateTime.Now, Developer.UserId, Developer.DisplayName);
				deployment.AddDeploymentVersion(version, package, packageName);
				return version.Id;
			}
		}

		/// <summary>The user ids of the recipients that a recipients wizard's closing script hands back (base64 of the list).</summary>
		public int[] PickedUsers(string serialized)
		{
			using (var stream = new MemoryStream(Convert.FromBase64String(serialized)))
				return ((System.Collections.IEnumerable)new BinaryFormatter().Deserialize(stream)).OfType<UserRecipient>().Select(r => r.UserId).ToArray();
		}
	}

	public sealed partial class StudioServicesProbe
	{
		/// <summary>Gives the group the role of the workflow space's security (workflow runtime module), as the role assignments dialog saves it.</summary>
		public void AssignRole(Guid spaceId, int roleId, int groupId)
		{
			As(engine =>
			{
				using (ResourceSecurity resource = engine.GetServiceWithCheck<IAccessControlService>().GetResourceSecurity(SecurityRolesListTests.WorkflowModule, new ResourceId<Guid>(spaceId)))
				{
					resource.RoleBindings[roleId].Add(new GroupPrincipalReference(groupId, false, null));
					resource.AcceptChanges();
				}
				return 0;
			});
		}

		/// <summary>The names of the module's stored roles, read through the access control service.</summary>
		public string[] RoleNames(Guid moduleId)
		{
			return As(engine => engine.GetServiceWithCheck<IAccessControlService>().GetRoleManager(moduleId).Roles.Select(r => r.Name).ToArray());
		}
	}

	/// <summary>The studio's restore of a stored version (039's RestoreFromDatabase), as its version grid opens it.</summary>
	public class RestoreFromDatabasePageTests : IClassFixture<DeploymentPagesSite>
	{
		readonly DeploymentPagesSite site;

		public RestoreFromDatabasePageTests(DeploymentPagesSite site)
		{
			this.site = site;
		}

		[Fact]
		public void RestoringAStoredVersionListsItsPackagesElements()
		{
			Guid workflowId = site.Probe.AddWorkflow("Travel claim");
			int versionId = site.Probe.StoreWorkflowVersion(workflowId, "Release 2");

			string page = site.Probe.ProcessPage("~/Web/UI/Deployment/RestoreFromDatabase.aspx", "importType=RestoreFrom&workflowId=" + workflowId + "&versionId=" + versionId);

			// The elements tree of the version's package, written under the shipped TempVersions folder.
			Assert.Contains(">WorkflowElements</span>", page);
			Assert.Contains(">Workflow (Travel claim)</span>", page);
		}
	}

	/// <summary>The role assignments dialog (039's RoleAssignmentsContainer on its page), as a security roles list's Edit opens it.</summary>
	public class RoleAssignmentsContainerPageTests : IClassFixture<SecurityRolesSite>
	{
		readonly SecurityRolesSite site;

		public RoleAssignmentsContainerPageTests(SecurityRolesSite site)
		{
			this.site = site;
		}

		[Fact]
		public void TheRolesEditLinkOpensTheRolesAssignments()
		{
			Guid spaceId = Guid.Parse(site.Probe.Space(site.Probe.AddWorkflow("Holiday booking"))[0]);
			site.Probe.AssignRole(spaceId, 1, 2);
			string roles = site.Probe.ProcessPage("~/Web/UI/Security/SecurityWorkflowRoles.aspx", "ModuleId=" + SecurityRolesListTests.WorkflowModule + "&ComponentName=SelleZo.Sequence.WorkflowRuntime&workflowSpaceId=" + spaceId);
			string url = Regex.Match(HttpUtility.HtmlDecode(roles), "RoleAssignmentsContainer\\.aspx\\?([^'\"]*)").Groups[1].Value;

			string page = site.Probe.ProcessPage("~/Web/UI/Security/RoleAssignmentsContainer.aspx", url);

			// The groups tab, the first, lists the role's group with its path.
			Assert.Matches("<span id=\"[^\"]*GroupGrid_[^\"]*_NameLabel\" title=\"Sales\">Sales</span>", page);
			Assert.Matches("<span id=\"[^\"]*GroupGrid_[^\"]*_PathLabel\" title=\"Head office\\\\Sales\">", page);
			Assert.Contains("Groups (1)", page);
		}

		[Fact]
		public void AddingARoleWhosePermissionsTheStoreCannotSaveShowsTheError()
		{
			// The stand-in's access control store adds the role but does not save its permissions. The roles added here sort
			// after Viewers, whose edit link the roles' test opens.
			string posted = AddRole("Wardens");

			Assert.Matches("alert\\([^)]*its access control store does not serve this\\.", posted);
		}

		[Fact]
		public void TheAddRolePageStoresTheRole()
		{
			AddRole("Writers");

			Assert.Contains("Writers", site.Probe.RoleNames(SecurityRolesListTests.WorkflowModule));
		}

		/// <summary>Adds a role of the name given through the studio's add role page of the workflow runtime; returns the page posted back.</summary>
		string AddRole(string name)
		{
			const string page = "~/Tables/AddAccessControlRole.aspx";
			string query = "ModuleId=" + SecurityRolesListTests.WorkflowModule + "&ComponentName=SelleZo.Sequence.WorkflowRuntime";
			string form = site.Probe.ProcessPage(page, query);
			return site.Probe.ProcessPage(page, query, TestSites.PostBack(form, NameOf(form, "NameTextBox") + "=" + name, NameOf(form, "btnAdd") + "=Add"), "application/x-www-form-urlencoded");
		}

		static string NameOf(string page, string id)
		{
			return Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}
	}

	/// <summary>The recipients wizard (039's RecipientsWizard with its picker), as a message step's recipient list opens it.</summary>
	public class RecipientsWizardPageTests : IClassFixture<RecipientsStudioSite>
	{
		const string Wizard = "~/Web/UI/Messaging/RecipientsWizard.aspx";
		readonly StudioProbe probe;

		public RecipientsWizardPageTests(RecipientsStudioSite site)
		{
			probe = site.Probe;
		}

		static string NameOf(string page, string id)
		{
			return Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		[Fact]
		public void TheUpdateHandsThePickedRecipientsBackWithTheListsIndex()
		{
			string query = probe.AddMessageWorkflow("Leave approved", null) + "&index=2";

			string page = probe.ProcessPageInSession(Wizard, query, null);
			// The picker's user type, with the user its picker's client script puts in the hidden value, added.
			page = probe.ProcessPageInSession(Wizard, query, TestSites.PostBack(page, NameOf(page, "SelectClass") + "=1", NameOf(page, "hiddenRecipientValue") + "=7", NameOf(page, "addRecipientButton") + "=Add"));
			Assert.Matches("<input type=\"text\" value=\"Alice Lee\" name=\"[^\"]*gvRecipients\\$ctl02\\$recipientTextBox\"", page);
			string closed = probe.ProcessPageInSession(Wizard, query, TestSites.PostBack(page, NameOf(page, "SelectClass") + "=1", NameOf(page, "recipientTextBox") + "=Alice+Lee", NameOf(page, "UpdateButton") + "=Update"));

			Match script = Regex.Match(closed, "window.returnValue = \"(\\d+),([^\"]*)\"; window.close\\(\\);");
			Assert.Equal("2", script.Groups[1].Value);
			Assert.Equal(new[] { 7 }, probe.PickedUsers(script.Groups[2].Value));
		}
	}
}
