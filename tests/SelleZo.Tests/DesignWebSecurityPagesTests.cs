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
	public sealed partial class StudioProbe
	{
		/// <summary>
		/// Registers the employees data model (sys:Employees) that the organisation pages list employees through, over the
		/// employees given ("id:name:e-mail").
		/// </summary>
		public void RegisterEmployees(params string[] employees)
		{
			if (MemoryEmployeesTable.Rows.Rows.Count > 0)
				return;
			foreach (string[] employee in employees.Select(e => e.Split(':')))
				MemoryEmployeesTable.Rows.Rows.Add(int.Parse(employee[0]), employee[1], employee[2]);
			WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IEntityDataModelService>().RegisterDataModel(new EmployeesModelAssembly());
		}

		/// <summary>The roles given in the group, as "user id:role id", read through the organisation service.</summary>
		public string[] RoleAssignments(int groupId)
		{
			return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>().GetRoleAssignmentsForGroup(groupId).Select(a => a.UserId + ":" + a.TitleId).ToArray();
		}
	}

	/// <summary>
	/// Stands in for the system data model sys:Employees, which the repository doesn't hold (its tables are the system
	/// database's): its Employees query (EmployeeId, Name, Email) over <see cref="MemoryEmployeesTable"/>, given to the
	/// entity model workspace as an assembly's model resources are.
	/// </summary>
	sealed class EmployeesModelAssembly : Assembly
	{
		const string Model = "<EntityModelWorkspaceDataModel type=\"SelleZo.Sequence.Data.EntityModelWorkspaceDataModel, SelleZo.Sequence.Extensions\" xmlns=\"http://workflow-schema.example/sequence/2008/03/metadata\">"
			+ "<DataSources><LinqDataSourceDefinition type=\"SelleZo.Tests.MemoryEmployeesTable, SelleZo.Tests\"><Name>Employees</Name><TableName>tblEmployees</TableName><UseDefaultConnection>true</UseDefaultConnection></LinqDataSourceDefinition></DataSources>"
			+ "<EntityModelNamespace>sys:Employees</EntityModelNamespace></EntityModelWorkspaceDataModel>";
		const string Fragment = "<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\"><EntityContainer Namespace=\"ref:Self\"><EntityDataSource Name=\"Employees\" TypeKind=\"Table\" />"
			+ "<EntityType Name=\"Employee\" DataSource=\"Employees\"><EntityProperty Name=\"EmployeeId\" DataSourceName=\"EmployeeId\" TypeKind=\"Int32\" IsPrimaryKey=\"true\" />"
			+ "<EntityProperty Name=\"Name\" DataSourceName=\"Name\" TypeKind=\"String\" /><EntityProperty Name=\"Email\" DataSourceName=\"Email\" TypeKind=\"String\" /></EntityType>"
			+ "<EntityQuery Name=\"Employees\" ElementType=\"Employee\" DataSource=\"Employees\" TypeKind=\"Table\" /></EntityContainer></EntityModelFragment>";

		public override string[] GetManifestResourceNames() { return new[] { "Employees.sqdml", "Employees.sqeml" }; }
		public override Stream GetManifestResourceStream(string name) { return new MemoryStream(Encoding.UTF8.GetBytes(name.EndsWith(".sqdml") ? Model : Fragment)); }
	}

	/// <summary>The employees table of the stand-in sys:Employees model, kept in memory: every read gets all its rows.</summary>
	public sealed class MemoryEmployeesTable : SelleZo.Sequence.Linq.LinqDataSourceDefinition
	{
		internal static readonly DataTable Rows = new DataTable { Columns = { { "EmployeeId", typeof(int) }, { "Name", typeof(string) }, { "Email", typeof(string) } } };

		public override IDataSourceExecutor GetExecutor()
		{
			return (IDataSourceExecutor)new Reader().GetTransparentProxy();
		}

		sealed class Reader : RealProxy
		{
			public Reader() : base(typeof(IDbTableDataSourceExecutor)) { }

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				if (call.MethodName != "Execute")
					return new ReturnMessage(new NotSupportedException(call.MethodName), call);
				object[] args = call.Args.ToArray();
				if (call.MethodBase.GetParameters().Last().IsOut)
					args[args.Length - 1] = Rows.Rows.Count;
				return new ReturnMessage(Rows.Copy(), args, args.Length, call.LogicalCallContext, call);
			}
		}
	}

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

	/// <summary>
	/// 039's organisation pages of the design web in the studio's site, over the tests' organisation store (the group
	/// Sales, the role Approver) and a stand-in employees model holding alice.
	/// </summary>
	public class DesignWebOrganizationPagesTests : IClassFixture<StudioSite>
	{
		const string AddRoles = "~/Web/UI/Obs/OrganizationTree/AddRolesInGroup.aspx";
		readonly StudioSite site;

		public DesignWebOrganizationPagesTests(StudioSite site)
		{
			this.site = site;
			site.Probe.RegisterEmployees("7:Alice Lee:alice@example.com");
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
