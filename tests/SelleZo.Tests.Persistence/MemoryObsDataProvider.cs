using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Utility;

namespace SelleZo.Tests.Persistence
{
	/// <summary>
	/// The tests' organisation store and sign-in check, kept in memory: the users of its "users"
	/// setting ("id:user name:password:first name:last name", separated by ';'), their passwords
	/// kept clear. A user name and password sign in the user that has both; a user id finds its
	/// user. Its "groups" setting ("id:name:parent id", a top group's parent 0, separated by ';')
	/// holds the organisation tree: "TOP" names its top groups, "a" and a group's id that group's
	/// children. It is listed by name (the class is internal, as the store contracts are):
	/// "SelleZo.Tests.Persistence.MemoryObsDataProvider, SelleZo.Tests.Persistence". Members the tests'
	/// jobs don't reach are not served.
	/// </summary>
	internal sealed class MemoryObsDataProvider : IObsDataProvider, IAuthenticationDataProvider
	{
		readonly List<User> users = new List<User>();
		readonly Dictionary<int, string> passwords = new Dictionary<int, string>();
		readonly List<KeyValuePair<int, Group>> groups = new List<KeyValuePair<int, Group>>();

		static Exception NotServed() { return new NotSupportedException("The tests' organisation store does not serve this."); }

		public void Initialize(NameValueCollection config)
		{
			foreach (string entry in (config["users"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(':');
				var user = new User(int.Parse(parts[0]), new UserPreferences(1, "~/")) { UserName = parts[1], FirstName = parts[3], LastName = parts[4], IsActive = true };
				users.Add(user);
				passwords[user.UserId] = parts[2];
			}
			foreach (string entry in (config["groups"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(':');
				groups.Add(new KeyValuePair<int, Group>(int.Parse(parts[2]), new Group { GroupId = int.Parse(parts[0]), DisplayName = parts[1] }));
			}
		}

		public void InitializeSettings(out UserPasswordFormat passwordFormat) { passwordFormat = UserPasswordFormat.Clear; }

		public User GetUserByUserId(int userId) { return users.FirstOrDefault(u => u.UserId == userId); }
		public IEnumerable<User> GetUsersByUserName(string userName) { return users.Where(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase)).ToList(); }
		public IEnumerable<Group> GetMemberOf(int userId) { return new Group[0]; }
		public UserPreferences GetUserPreferences(int userId) { return GetUserByUserId(userId).UserPreferences; }
		public IDictionary<string, object> GetUserExtendedProperties(int userId) { return new Dictionary<string, object>(); }
		public Group GetGroupByGroupId(int id) { return groups.Select(g => g.Value).FirstOrDefault(g => g.GroupId == id); }
		public IEnumerable<Member> GetMembers(int groupId) { return new Member[0]; }
		public bool IsUserGroupManager(int userId) { return false; }
		public bool IsUserGroupManager(int userId, int groupId) { return false; }
		public IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId) { return new Pair<int, Guid>[0]; }
		public User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password, UserPasswordFormat passwordFormat, string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive, Guid calendarId, int startPageId, IDictionary<string, object> extendedProperties, out MemberUpdateStatus status) { throw NotServed(); }

		public IUserInfo Authenticate(UsernameAuthenticationToken token)
		{
			User user = GetUsersByUserName(token.Username).FirstOrDefault();
			string password;
			return user != null && passwords.TryGetValue(user.UserId, out password) && password == token.Password ? user : null;
		}

		public IUserInfo Authenticate(IdentityAuthenticationToken token) { return null; }

		public IUserInfo Authenticate(SessionAuthenticationToken token) { return null; }

		public Group CreateGroup(string name, int parentGroupId, bool isDepartment, bool isRelease, string email, bool inheritPermsFromParent, Guid calendarId, IDictionary<string, object> extendedProperties) { throw NotServed(); }
		public OrganizationRole CreateOrganizationRole(string roleName, string roleDescription) { throw NotServed(); }
		public MemberUpdateStatus UpdateUser(User user) { throw NotServed(); }
		public MemberUpdateStatus SetGlobalAdministrator(int userId, bool isGlobalAdmin) { throw NotServed(); }
		public MemberUpdateStatus SetDeveloper(int userId, bool isDeveloper) { throw NotServed(); }
		public bool UpdateGroup(Group group) { throw NotServed(); }
		public bool UpdateOrganizationRole(OrganizationRole organizationRole) { throw NotServed(); }
		public bool DeleteUser(int userId) { throw NotServed(); }
		public bool DeleteGroup(int groupId, bool checkSubgroups) { throw NotServed(); }
		public bool DeleteOrganizationRole(int organizationRoleId) { throw NotServed(); }
		public bool DeleteOrganizationRole(string name) { throw NotServed(); }
		public bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData) { throw NotServed(); }
		public bool RemoveUserFromGroup(int userId, int groupId) { throw NotServed(); }
		public bool MoveUser(int userId, int fromGroupId, int toGroupId, int organizationRoleId, bool isAdmin) { throw NotServed(); }
		public bool MoveGroup(int groupId, int toGroupId) { throw NotServed(); }
		public Group GetGroupByPath(string path) { throw NotServed(); }
		public string GetGroupNumberPath(int groupId) { throw NotServed(); }
		public OrganizationRole GetOrganizationRoleById(int organizationRoleId) { throw NotServed(); }
		public void SetUserPreferences(int userId, UserPreferences userPreferences) { throw NotServed(); }
		public void SetUserPassword(int userId, string password, UserPasswordFormat passwordFormat) { throw NotServed(); }
		public void UpdateUserGMT(int userId, double userGMT) { throw NotServed(); }
		public IEnumerable<int> GetUsersOfOUManager(int userId) { throw NotServed(); }
		public IEnumerable<OrganizationRole> GetOrganizationRoles() { throw NotServed(); }
		public IEnumerable<OrganizationRole> GetGroupUserRoles(int groupId) { throw NotServed(); }
		public IEnumerable<User> GetUsersByDisplayName(string displayName, ObsSearchFilter filter) { throw NotServed(); }
		public IEnumerable<User> GetUsersByEmail(string email) { throw NotServed(); }
		public IEnumerable<User> GetUsersByUserNameAndDomainName(string userName, string domainName) { throw NotServed(); }
		public IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter) { throw NotServed(); }
		public IEnumerable<Group> GetUserParentGroups(int userId, int level) { throw NotServed(); }
		public Guid GetDefaultCalendar() { throw NotServed(); }
		public Group GetParentGroup(int childGroupId) { throw NotServed(); }
		public IEnumerable<User> GetAdminsInGroup(int groupId) { throw NotServed(); }
		public IEnumerable<User> GetUsersInRole(int groupId, int roleId) { throw NotServed(); }
		public IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId) { throw NotServed(); }
		public IDictionary<string, int> GetProductValues() { throw NotServed(); }
		public bool IsExistsUsersWithoutRole(int groupId) { throw NotServed(); }
		public IEnumerable<RoleAssignment> GetUserRoleAssignmentsForGroup(int groupId, int userId) { throw NotServed(); }
		public bool IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId) { throw NotServed(); }
		public bool IsGroupManagerOfUserInObsHierarchy(int managerId, int userId) { throw NotServed(); }
		public ObsImage GetUserPicture(int userId) { throw NotServed(); }
		public DateTime GetUserPictureUpdatedAt(int userId) { throw NotServed(); }
		public void SetUserPicture(int userId, ObsImage image) { throw NotServed(); }
		public void SetUserCulture(int userId, string culture) { throw NotServed(); }
		public void SetUserProfileSettings(int userId, string key, string value) { throw NotServed(); }
		public string GetUserProfileSettings(int userId, string key) { throw NotServed(); }
		public void RemoveUserProfileSettings(int userId, string key) { throw NotServed(); }
		public void RemoveUserPicture(int userId) { throw NotServed(); }
		public void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments) { throw NotServed(); }
		public void UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments) { throw NotServed(); }
		public void AddUserRoleToGroup(int groupId, int userId, int roleId) { throw NotServed(); }
		public void DeleteUserRoleFromGroup(int groupId, int userId, int roleId) { throw NotServed(); }
		public void SetUserAsGroupManager(int groupId, int userId) { throw NotServed(); }
		public void RevokeUserAsGroupManager(int groupId, int userId) { throw NotServed(); }
		public OrganizationRole GetOrganizationRoleByName(string name) { throw NotServed(); }
		public bool IsUserInRoleInGroup(int groupId, int userId, string name) { throw NotServed(); }
		public bool IsUserInRoleInObsSubTree(int groupId, int userId, string name) { throw NotServed(); }
		public bool IsUserMemberInObsSubTree(int groupId, int userId) { throw NotServed(); }
		public bool IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName) { throw NotServed(); }
		public OrganizationRole CreateOrganizationRole(string roleName, string roleAlias, string roleDescription, bool isDistinct) { throw NotServed(); }
		public IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly)
		{
			int parentId = parent == "TOP" ? 0 : int.Parse(parent.Substring(1));
			return groups.Where(g => g.Key == parentId).Select(g => g.Value).ToList();
		}
		public IEnumerable<Group> GetGroupObsSubTree(int groupId) { throw NotServed(); }
		public IDictionary<string, object> GetGroupExtendedProperties(int groupId) { throw NotServed(); }
		public void GroupSchemaChanged() { throw NotServed(); }
		public void UserSchemaChanged() { throw NotServed(); }
		public IEnumerable<Group> GetGroupsInObsSubTreeByUserRole(int groupId, int userId, string roleName) { throw NotServed(); }
	}
}
