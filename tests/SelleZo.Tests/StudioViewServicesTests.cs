using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Diagnostics.Views;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Obs.Views.Groups;
using SelleZo.Sequence.Obs.Views.Users;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Views;
using SelleZo.Tests.Persistence;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The studio's view services (stuck instances, a group's members, the roles in a group), listed in
	/// an engine's configuration over the tests' memory stores and read as the studio's pages read
	/// them, and the portal's data stream dashboards view as 044's data stream selector reads it.
	/// </summary>
	public class StudioViewServicesTests
	{
		static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }

		/// <summary>
		/// A step that fails when it runs.
		/// </summary>
		[Serializable]
		[ActivityMetadata(FailingActivity.TypeId)]
		[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
		public sealed class FailingActivity : Activity
		{
			public const string TypeId = "{7D0C2E94-3B61-4A58-8F1E-52C9A0B7D413}";

			protected internal override void Execute(ActivityExecutionContext ctx)
			{
				throw new InvalidOperationException("The order service is down.");
			}
		}

		/// <summary>
		/// The tests' organisation: alice (7), bob (8) and carol (9) in Sales (2); alice manages it, bob is
		/// its Clerk (role 1), carol its Buyer (role 2); alice's title is Buyer.
		/// </summary>
		internal sealed class SalesObsProvider : IObsDataProvider
		{
			readonly List<User> users = new List<User>();
			readonly List<OrganizationRole> roles = new List<OrganizationRole> { new OrganizationRole(1, "clerk", "Clerk", "", false), new OrganizationRole(2, "buyer", "Buyer", "", false) };
			readonly List<RoleAssignment> assignments = new List<RoleAssignment>
			{
				new RoleAssignment { UserId = 8, TitleId = 1, Title = "Clerk" },
				new RoleAssignment { UserId = 9, TitleId = 2, Title = "Buyer" },
				new RoleAssignment { UserId = 7, TitleId = 0, IsGroupManager = true }
			};

			public void Initialize(NameValueCollection config)
			{
				users.Add(new User(7, new UserPreferences(1, "~/")) { UserName = "alice", FirstName = "Alice", LastName = "Lee", Email = "alice@example.com", Title = 2 });
				users.Add(new User(8, new UserPreferences(1, "~/")) { UserName = "bob", FirstName = "Bob", LastName = "Ray", Email = "bob@example.com" });
				users.Add(new User(9, new UserPreferences(1, "~/")) { UserName = "carol", FirstName = "Carol", LastName = "Diaz", Email = "carol@example.com" });
			}

			public void InitializeSettings(out UserPasswordFormat passwordFormat) { passwordFormat = UserPasswordFormat.Clear; }
			public User GetUserByUserId(int userId) { return users.FirstOrDefault(u => u.UserId == userId); }
			public IEnumerable<Member> GetMembers(int groupId) { return groupId == 2 ? users.Cast<Member>().ToList() : new List<Member>(); }
			public IEnumerable<User> GetAdminsInGroup(int groupId) { return users.Where(u => groupId == 2 && u.UserId == 7).ToList(); }
			public IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId) { return groupId == 2 ? assignments : new List<RoleAssignment>(); }
			public IEnumerable<OrganizationRole> GetOrganizationRoles() { return roles; }
			public IDictionary<string, object> GetUserExtendedProperties(int userId) { return new Dictionary<string, object>(); }
			public UserPreferences GetUserPreferences(int userId) { return GetUserByUserId(userId).UserPreferences; }

			public Group GetGroupByGroupId(int id) { throw NotUsed(); }
			public IEnumerable<Group> GetMemberOf(int userId) { throw NotUsed(); }
			public bool IsUserGroupManager(int userId) { throw NotUsed(); }
			public bool IsUserGroupManager(int userId, int groupId) { throw NotUsed(); }
			public IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId) { throw NotUsed(); }
			public User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password, UserPasswordFormat passwordFormat, string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive, Guid calendarId, int startPageId, IDictionary<string, object> extendedProperties, out MemberUpdateStatus status) { throw NotUsed(); }
			public Group CreateGroup(string name, int parentGroupId, bool isDepartment, bool isRelease, string email, bool inheritPermsFromParent, Guid calendarId, IDictionary<string, object> extendedProperties) { throw NotUsed(); }
			public OrganizationRole CreateOrganizationRole(string roleName, string roleDescription) { throw NotUsed(); }
			public MemberUpdateStatus UpdateUser(User user) { throw NotUsed(); }
			public MemberUpdateStatus SetGlobalAdministrator(int userId, bool isGlobalAdmin) { throw NotUsed(); }
			public MemberUpdateStatus SetDeveloper(int userId, bool isDeveloper) { throw NotUsed(); }
			public bool UpdateGroup(Group group) { throw NotUsed(); }
			public bool UpdateOrganizationRole(OrganizationRole organizationRole) { throw NotUsed(); }
			public bool DeleteUser(int userId) { throw NotUsed(); }
			public bool DeleteGroup(int groupId, bool checkSubgroups) { throw NotUsed(); }
			public bool DeleteOrganizationRole(int organizationRoleId) { throw NotUsed(); }
			public bool DeleteOrganizationRole(string name) { throw NotUsed(); }
			public bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData) { throw NotUsed(); }
			public bool RemoveUserFromGroup(int userId, int groupId) { throw NotUsed(); }
			public bool MoveUser(int userId, int fromGroupId, int toGroupId, int organizationRoleId, bool isAdmin) { throw NotUsed(); }
			public bool MoveGroup(int groupId, int toGroupId) { throw NotUsed(); }
			public Group GetGroupByPath(string path) { throw NotUsed(); }
			public string GetGroupNumberPath(int groupId) { throw NotUsed(); }
			public OrganizationRole GetOrganizationRoleById(int organizationRoleId) { throw NotUsed(); }
			public void SetUserPreferences(int userId, UserPreferences userPreferences) { throw NotUsed(); }
			public void SetUserPassword(int userId, string password, UserPasswordFormat passwordFormat) { throw NotUsed(); }
			public void UpdateUserGMT(int userId, double userGMT) { throw NotUsed(); }
			public IEnumerable<int> GetUsersOfOUManager(int userId) { throw NotUsed(); }
			public IEnumerable<OrganizationRole> GetGroupUserRoles(int groupId) { throw NotUsed(); }
			public IEnumerable<User> GetUsersByDisplayName(string displayName, ObsSearchFilter filter) { throw NotUsed(); }
			public IEnumerable<User> GetUsersByUserName(string userName) { throw NotUsed(); }
			public IEnumerable<User> GetUsersByEmail(string email) { throw NotUsed(); }
			public IEnumerable<User> GetUsersByUserNameAndDomainName(string userName, string domainName) { throw NotUsed(); }
			public IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter) { throw NotUsed(); }
			public IEnumerable<Group> GetUserParentGroups(int userId, int level) { throw NotUsed(); }
			public Guid GetDefaultCalendar() { throw NotUsed(); }
			public Group GetParentGroup(int childGroupId) { throw NotUsed(); }
			public IEnumerable<User> GetUsersInRole(int groupId, int roleId) { throw NotUsed(); }
			public IDictionary<string, int> GetProductValues() { throw NotUsed(); }
			public bool IsExistsUsersWithoutRole(int groupId) { throw NotUsed(); }
			public IEnumerable<RoleAssignment> GetUserRoleAssignmentsForGroup(int groupId, int userId) { throw NotUsed(); }
			public bool IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId) { throw NotUsed(); }
			public bool IsGroupManagerOfUserInObsHierarchy(int managerId, int userId) { throw NotUsed(); }
			public ObsImage GetUserPicture(int userId) { throw NotUsed(); }
			public DateTime GetUserPictureUpdatedAt(int userId) { throw NotUsed(); }
			public void SetUserPicture(int userId, ObsImage image) { throw NotUsed(); }
			public void SetUserCulture(int userId, string culture) { throw NotUsed(); }
			public void SetUserProfileSettings(int userId, string key, string value) { throw NotUsed(); }
			public string GetUserProfileSettings(int userId, string key) { throw NotUsed(); }
			public void RemoveUserProfileSettings(int userId, string key) { throw NotUsed(); }
			public void RemoveUserPicture(int userId) { throw NotUsed(); }
			public void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments) { throw NotUsed(); }
			public void UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments) { throw NotUsed(); }
			public void AddUserRoleToGroup(int groupId, int userId, int roleId) { throw NotUsed(); }
			public void DeleteUserRoleFromGroup(int groupId, int userId, int roleId) { throw NotUsed(); }
			public void SetUserAsGroupManager(int groupId, int userId) { throw NotUsed(); }
			public void RevokeUserAsGroupManager(int groupId, int userId) { throw NotUsed(); }
			public OrganizationRole GetOrganizationRoleByName(string name) { throw NotUsed(); }
			public bool IsUserInRoleInGroup(int groupId, int userId, string name) { throw NotUsed(); }
			public bool IsUserInRoleInObsSubTree(int groupId, int userId, string name) { throw NotUsed(); }
			public bool IsUserMemberInObsSubTree(int groupId, int userId) { throw NotUsed(); }
			public bool IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName) { throw NotUsed(); }
			public OrganizationRole CreateOrganizationRole(string roleName, string roleAlias, string roleDescription, bool isDistinct) { throw NotUsed(); }
			public IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly) { throw NotUsed(); }
			public IEnumerable<Group> GetGroupObsSubTree(int groupId) { throw NotUsed(); }
			public IDictionary<string, object> GetGroupExtendedProperties(int groupId) { throw NotUsed(); }
			public void GroupSchemaChanged() { throw NotUsed(); }
			public void UserSchemaChanged() { throw NotUsed(); }
			public IEnumerable<Group> GetGroupsInObsSubTreeByUserRole(int groupId, int userId, string roleName) { throw NotUsed(); }
		}

		/// <summary>
		/// An engine as the studio's configuration lists it: the workflow and Obs services and the
		/// studio's view services, over the tests' memory stores and the Sales organisation.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity), typeof(FailingActivity));
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Diagnostics.Views.StuckWorkflowInstancesViewService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Obs.Views.Users.MembersOfGroupViewService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Obs.Views.Groups.EmployeesRolesInGroupViewService, SelleZo.Sequence\" />"
				+ "</services><persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" globalVariables=\"true\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SalesObsProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence></sequence.engine>");
		}

		static SecurityContext AsAlice(IWorkflowEngine engine)
		{
			IUserInfo user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(7);
			return SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), true);
		}

		static List<ObjectDataRecord> Read(IViewService view, ViewSettings settings)
		{
			using (ObjectDataReader reader = view.GetView(settings))
				return reader.ToList();
		}

		[Fact]
		public void StuckInstancesViewListsTheFailedInstanceWithItsFailedStep()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				long failed, waiting;
				using (AsAlice(engine))
				{
					var design = engine.GetServiceWithCheck<IWorkflowDesignService>();
					var execution = engine.GetServiceWithCheck<IWorkflowExecutionService>();
					Workflow failing = TestWorkflows.Flow("Order intake", new FailingActivity { Name = "Call order service" });
					Workflow waits = TestWorkflows.Flow("Approval", new WaitActivity { Name = "Approve" });
					design.AddWorkflow(failing);
					design.AddWorkflow(waits);
					failed = execution.StartWorkflow(failing.Id).Id;
					waiting = execution.StartWorkflow(waits.Id).Id;
				}

				// As the error handling page asks, for its signed-in user: the view type, its sort and the grid's page.
				using (AsAlice(engine))
				{
				var view = engine.GetServiceWithCheck<IStuckWorkflowInstancesViewService>();
				var settings = (StuckWorkflowInstancesViewSettings)view.CreateViewSettings();
				settings.PageNum = 1;
				settings.PageSize = 10;
				settings.SortField = "fldid";
				settings.SortDirection = SortDirection.Descending;
				settings.StuckWorkflowInstanceViewType = StuckWorkflowInstanceViewType.Failed;
				ObjectDataRecord row = Assert.Single(Read(view, settings));
				Assert.Equal(failed, row["fldid"]);
				Assert.Equal("Call order service", row["fldPending"]);
				Assert.Equal(1, settings.TotalRows);

				// Both instances are still running, so both are abandoned when not updated since.
				settings.StuckWorkflowInstanceViewType = StuckWorkflowInstanceViewType.AbandonedProcess;
				settings.UpdatedTo = DateTime.Now.AddMinutes(1);
				Assert.Equal(new object[] { waiting, failed }, Read(view, settings).Select(r => r["fldId"]));
				settings.UpdatedTo = DateTime.Now.AddMonths(-6);
				Assert.Empty(Read(view, settings));
				}
			});
		}

		[Fact]
		public void MembersOfGroupViewGivesTheAssignRolesPageTheMembersWithARole()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				// As the assign-roles page asks: the members of the group that hold a role there.
				var view = engine.GetServiceWithCheck<IMembersOfGroupViewService>();
				var settings = (MembersOfGroupViewSettings)view.CreateViewSettings();
				settings.PageSize = 10;
				settings.PageNum = 1;
				settings.GroupId = 2;
				settings.SortField = "DisplayName";
				settings.MembersAssignedRole = true;
				List<ObjectDataRecord> rows = Read(view, settings);
				Assert.Equal(new object[] { "Bob Ray", "Carol Diaz" }, rows.Select(r => r["DisplayName"]));
				Assert.Equal(new object[] { "Clerk", "Buyer" }, rows.Select(r => r["RoleInGroup"]));
				Assert.Equal(new object[] { 8, 9 }, rows.Select(r => r["Id"]));

				// As the employees page filters them: the group's manager, with the title of her role.
				settings = (MembersOfGroupViewSettings)view.CreateViewSettings();
				settings.GroupId = 2;
				settings.GroupManager = true;
				ObjectDataRecord alice = Assert.Single(Read(view, settings));
				Assert.Equal(new object[] { "Lee", "Alice", "alice@example.com", "Buyer", true, "" },
					new[] { alice["LastName"], alice["FirstName"], alice["EmailAddress"], alice["Title"], alice["GroupManager"], alice["RoleInGroup"] });
			});
		}

		[Fact]
		public void RolesInGroupViewMarksEachEmployeesRolesAndTheGroupManager()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				// As the roles-in-group page asks, its name search URL-encoded.
				var view = engine.GetServiceWithCheck<IEmployeesRolesInGroupViewService>();
				var settings = (GroupViewSettings)view.CreateViewSettings();
				settings.PageSize = 2;
				settings.PageNum = 1;
				settings.GroupId = 2;
				List<ObjectDataRecord> rows = Read(view, settings);
				Assert.Equal(3, settings.TotalRows);
				Assert.Equal(new[] { "Alice Lee", "Bob Ray" }, rows.Select(r => r.GetValue<string>("EmployeeName")));
				Assert.Equal(new[] { 0, 1 }, rows.Select(r => r.GetValue<int>("Clerk")));
				Assert.Equal(new[] { 1, 0 }, rows.Select(r => r.GetValue<int>("Group Manager")));

				settings.PageNum = 1;
				settings.EmployeeNameFilter = "Carol%20D";
				ObjectDataRecord carol = Assert.Single(Read(view, settings));
				Assert.Equal(9, carol.GetValue<int>("fldEmployeeId"));
				Assert.Equal(1, carol.GetValue<int>("Buyer"));
				Assert.Equal("carol@example.com", carol.GetValue<string>("Email"));
			});
		}

		[Fact]
		public void DataStreamSelectorListsTheDashboardsOfTheRoleAuthorizedDataStream()
		{
			using (var domain = new DashboardsDomain())
			{
				string page = domain.Probe.RenderSelector();

				Assert.Contains("var allDashboards = [{\"ContainerName\":\"Default\",", page);
				Assert.Contains("\"DataStreamName\":\"Sales\"", page);
				Assert.Contains("\"DashboardName\":\"Overview\"", page);
			}
		}
	}

	/// <summary>
	/// The data streams site with the dashboards view service listed beside the runtime.
	/// </summary>
	public sealed class DashboardsDomain : DataStreamsSite<DashboardsProbe>
	{
		public DashboardsDomain() : base("sz-dashboards-", "<add type=\"SelleZo.Sequence.DataStreams.Runtime.DataStreamDashboardsViewService, SelleZo.Sequence.DataStreams\" />") { }
	}

	/// <summary>
	/// Runs inside <see cref="DashboardsDomain"/>: saves a data stream with a dashboard, then renders
	/// 044's data stream selector over an engine that loads it.
	/// </summary>
	public sealed class DashboardsProbe : MarshalByRefObject, IDomainProbe
	{
		public string RenderSelector()
		{
			new DataStreamsProbe().DefineOrdersStream(dataStream =>
			{
				dataStream.Dashboards.Add(new Dashboard { Name = "Overview" });
				dataStream.AuthorizationPolicies.Add(new RoleBasedAuthorizationPolicy());
			});

			var output = new StringWriter();
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", output));
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				using (new WorkflowEngineScope(runtime.CreateContext(engine)))
				{
					new SelectorPage().ProcessRequest(HttpContext.Current);
					HttpContext.Current.Response.Flush();
				}
				return output.ToString();
			}
			catch (Exception ex)
			{
				// The domain's exceptions don't cross back to the test's domain; their text does.
				return "error: " + ex;
			}
			finally
			{
				HttpContext.Current = null;
				runtime.Shutdown();
			}
		}

		/// <summary>
		/// A page whose form holds a script manager, as the portal's masters do, and the selector. The data streams site declares no web section, which
		/// the widget's token needs when it registers itself in its pre-render, so the page hides the
		/// selector once it has loaded (and registered its dashboards).
		/// </summary>
		sealed class SelectorPage : Page
		{
			readonly DataStreamSelector selector = new DataStreamSelector { ID = "selector" };

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				// Mono fills the request's server variables into Params as they are first read.
				foreach (string key in Request.Params.AllKeys)
				{
					var value = Request.Params[key];
				}
				var form = new HtmlForm { ID = "form" };
				form.Controls.Add(new ScriptManager { ID = "scriptManager" });
				form.Controls.Add(selector);
				Controls.Add(form);
			}

			protected override void OnLoadComplete(EventArgs e)
			{
				base.OnLoadComplete(e);
				selector.Visible = false;
			}
		}

		public void Unload()
		{
			HttpRuntime.UnloadAppDomain();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
