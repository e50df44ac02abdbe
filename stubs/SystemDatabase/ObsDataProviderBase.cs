using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Utility;

namespace SystemDatabase
{
	/// <summary>
	/// The base of the stand-in's organisation stores: each member of the store contract throws until a
	/// store that answers it overrides it, so a store holds only what its tests reach.
	/// </summary>
	internal abstract class ObsDataProviderBase : IObsDataProvider
	{
		protected static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }

		/// <summary>
		/// Unlike a working organisation store, every member here, Initialize included, throws
		/// NotSupportedException. A derived store must override Initialize and each call its tests
		/// reach, and any other call fails at once instead of returning data.
		/// </summary>
		public virtual void Initialize(NameValueCollection config) { throw NotUsed(); }
		public virtual void InitializeSettings(out UserPasswordFormat passwordFormat) { throw NotUsed(); }
		public virtual User GetUserByUserId(int userId) { throw NotUsed(); }
		public virtual IEnumerable<Member> GetMembers(int groupId) { throw NotUsed(); }
		public virtual IEnumerable<User> GetAdminsInGroup(int groupId) { throw NotUsed(); }
		public virtual IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId) { throw NotUsed(); }
		public virtual IEnumerable<OrganizationRole> GetOrganizationRoles() { throw NotUsed(); }
		public virtual IDictionary<string, object> GetUserExtendedProperties(int userId) { throw NotUsed(); }
		public virtual UserPreferences GetUserPreferences(int userId) { throw NotUsed(); }
		public virtual Group GetGroupByGroupId(int id) { throw NotUsed(); }
		public virtual bool IsExistsUsersWithoutRole(int groupId) { throw NotUsed(); }
		public virtual IEnumerable<Group> GetMemberOf(int userId) { throw NotUsed(); }
		public virtual bool IsUserGroupManager(int userId) { throw NotUsed(); }
		public virtual bool IsUserGroupManager(int userId, int groupId) { throw NotUsed(); }
		public virtual IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId) { throw NotUsed(); }
		public virtual User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password, UserPasswordFormat passwordFormat, string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive, Guid calendarId, int startPageId, IDictionary<string, object> extendedProperties, out MemberUpdateStatus status) { throw NotUsed(); }
		public virtual Group CreateGroup(string name, int parentGroupId, bool isDepartment, bool isRelease, string email, bool inheritPermsFromParent, Guid calendarId, IDictionary<string, object> extendedProperties) { throw NotUsed(); }
		public virtual OrganizationRole CreateOrganizationRole(string roleName, string roleDescription) { throw NotUsed(); }
		public virtual MemberUpdateStatus UpdateUser(User user) { throw NotUsed(); }
		public virtual MemberUpdateStatus SetGlobalAdministrator(int userId, bool isGlobalAdmin) { throw NotUsed(); }
		public virtual MemberUpdateStatus SetDeveloper(int userId, bool isDeveloper) { throw NotUsed(); }
		public virtual bool UpdateGroup(Group group) { throw NotUsed(); }
		public virtual bool UpdateOrganizationRole(OrganizationRole organizationRole) { throw NotUsed(); }
		public virtual bool DeleteUser(int userId) { throw NotUsed(); }
		public virtual bool DeleteGroup(int groupId, bool checkSubgroups) { throw NotUsed(); }
		public virtual bool DeleteOrganizationRole(int organizationRoleId) { throw NotUsed(); }
		public virtual bool DeleteOrganizationRole(string name) { throw NotUsed(); }
		public virtual bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData) { throw NotUsed(); }
		public virtual bool RemoveUserFromGroup(int userId, int groupId) { throw NotUsed(); }
		public virtual bool MoveUser(int userId, int fromGroupId, int toGroupId, int organizationRoleId, bool isAdmin) { throw NotUsed(); }
		public virtual bool MoveGroup(int groupId, int toGroupId) { throw NotUsed(); }
		public virtual Group GetGroupByPath(string path) { throw NotUsed(); }
		public virtual string GetGroupNumberPath(int groupId) { throw NotUsed(); }
		public virtual OrganizationRole GetOrganizationRoleById(int organizationRoleId) { throw NotUsed(); }
		public virtual void SetUserPreferences(int userId, UserPreferences userPreferences) { throw NotUsed(); }
		public virtual void SetUserPassword(int userId, string password, UserPasswordFormat passwordFormat) { throw NotUsed(); }
		public virtual void UpdateUserGMT(int userId, double userGMT) { throw NotUsed(); }
		public virtual IEnumerable<int> GetUsersOfOUManager(int userId) { throw NotUsed(); }
		public virtual IEnumerable<OrganizationRole> GetGroupUserRoles(int groupId) { throw NotUsed(); }
		public virtual IEnumerable<User> GetUsersByDisplayName(string displayName, ObsSearchFilter filter) { throw NotUsed(); }
		public virtual IEnumerable<User> GetUsersByUserName(string userName) { throw NotUsed(); }
		public virtual IEnumerable<User> GetUsersByEmail(string email) { throw NotUsed(); }
		public virtual IEnumerable<User> GetUsersByUserNameAndDomainName(string userName, string domainName) { throw NotUsed(); }
		public virtual IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter) { throw NotUsed(); }
		public virtual IEnumerable<Group> GetUserParentGroups(int userId, int level) { throw NotUsed(); }
		public virtual Guid GetDefaultCalendar() { throw NotUsed(); }
		public virtual Group GetParentGroup(int childGroupId) { throw NotUsed(); }
		public virtual IEnumerable<User> GetUsersInRole(int groupId, int roleId) { throw NotUsed(); }
		public virtual IDictionary<string, int> GetProductValues() { throw NotUsed(); }
		public virtual IEnumerable<RoleAssignment> GetUserRoleAssignmentsForGroup(int groupId, int userId) { throw NotUsed(); }
		public virtual bool IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId) { throw NotUsed(); }
		public virtual bool IsGroupManagerOfUserInObsHierarchy(int managerId, int userId) { throw NotUsed(); }
		public virtual ObsImage GetUserPicture(int userId) { throw NotUsed(); }
		public virtual DateTime GetUserPictureUpdatedAt(int userId) { throw NotUsed(); }
		public virtual void SetUserPicture(int userId, ObsImage image) { throw NotUsed(); }
		public virtual void SetUserCulture(int userId, string culture) { throw NotUsed(); }
		public virtual void SetUserProfileSettings(int userId, string key, string value) { throw NotUsed(); }
		public virtual string GetUserProfileSettings(int userId, string key) { throw NotUsed(); }
		public virtual void RemoveUserProfileSettings(int userId, string key) { throw NotUsed(); }
		public virtual void RemoveUserPicture(int userId) { throw NotUsed(); }
		public virtual void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments) { throw NotUsed(); }
		public virtual void UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments) { throw NotUsed(); }
		public virtual void AddUserRoleToGroup(int groupId, int userId, int roleId) { throw NotUsed(); }
		public virtual void DeleteUserRoleFromGroup(int groupId, int userId, int roleId) { throw NotUsed(); }
		public virtual void SetUserAsGroupManager(int groupId, int userId) { throw NotUsed(); }
		public virtual void RevokeUserAsGroupManager(int groupId, int userId) { throw NotUsed(); }
		public virtual OrganizationRole GetOrganizationRoleByName(string name) { throw NotUsed(); }
		public virtual bool IsUserInRoleInGroup(int groupId, int userId, string name) { throw NotUsed(); }
		public virtual bool IsUserInRoleInObsSubTree(int groupId, int userId, string name) { throw NotUsed(); }
		public virtual bool IsUserMemberInObsSubTree(int groupId, int userId) { throw NotUsed(); }
		public virtual bool IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName) { throw NotUsed(); }
		public virtual OrganizationRole CreateOrganizationRole(string roleName, string roleAlias, string roleDescription, bool isDistinct) { throw NotUsed(); }
		public virtual IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly) { throw NotUsed(); }
		public virtual IEnumerable<Group> GetGroupObsSubTree(int groupId) { throw NotUsed(); }
		public virtual IDictionary<string, object> GetGroupExtendedProperties(int groupId) { throw NotUsed(); }
		public virtual void GroupSchemaChanged() { throw NotUsed(); }
		public virtual void UserSchemaChanged() { throw NotUsed(); }
		public virtual IEnumerable<Group> GetGroupsInObsSubTreeByUserRole(int groupId, int userId, string roleName) { throw NotUsed(); }
	}
}
