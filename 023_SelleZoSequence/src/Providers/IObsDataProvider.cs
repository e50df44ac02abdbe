/*
 * Declares the organisational structure store: users, groups (departments among them),
 * organisation roles and the role assignments that join them, plus user preferences, pictures,
 * profile settings and extended properties. Creating or updating a user and changing the admin or
 * developer flag report a MemberUpdateStatus, which can signal that the licensed user or developer
 * count was exceeded. Group and role edits report a bool instead. Hierarchy queries cover
 * escalation recipients, managers, sub-trees and parent groups.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Providers
{
    internal interface IObsDataProvider : IDataProvider
    {
        /// <summary>
        /// The outcome comes out separately through status, so read the returned user together with
        /// it; passwordFormat chooses clear, encrypted or hashed storage.
        /// </summary>
        User CreateUser(
            string firstName,
            string lastName,
            string useName,
            string email,
            string domain,
            string password,
            UserPasswordFormat passwordFormat,
            string language,
            string timeZoneId,
            int organizationRoleId,
            bool isGlobalAdmin,
            bool isDeveloper,
            bool isActive,
            Guid calendarId,
            int startPageId,
            IDictionary<string, object> extendedProperties,
            out MemberUpdateStatus status);

        /// <summary>
        /// parentGroupId places the new group in the tree, and extended properties arrive as a
        /// name-to-value dictionary.
        /// </summary>
        Group CreateGroup(
            string name, 
            int parentGroupId, 
            bool isDepartment, 
            bool isRelease, 
            string email, 
            bool inheritPermsFromParent, 
            Guid calendarId,
            IDictionary<string, object> extendedProperties);

        /// <summary>
        /// Marked obsolete; the four-argument overload further down also takes an alias and a
        /// distinct flag.
        /// </summary>
        [Obsolete]
        OrganizationRole CreateOrganizationRole(string roleName, string roleDescription);

        MemberUpdateStatus UpdateUser(User user);

        MemberUpdateStatus SetGlobalAdministrator(int userId, bool isGlobalAdmin);

        MemberUpdateStatus SetDeveloper(int userId, bool isDeveloper);

        bool UpdateGroup(Group group);

        bool UpdateOrganizationRole(OrganizationRole organizationRole);

        bool DeleteUser(int userId);

        bool DeleteGroup(int groupId, bool checkSubgroups);

        /// <summary>
        /// Obsolete id-based delete; the name-based overload follows it.
        /// </summary>
        [Obsolete]
        bool DeleteOrganizationRole(int organizationRoleId);

        bool DeleteOrganizationRole(string name);

        bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData);

        bool RemoveUserFromGroup(int userId, int groupId);

        /// <summary>
        /// One call moves the user and restates the role and admin flag for the target group.
        /// </summary>
        bool MoveUser(int userId, int fromGroupId, int toGroupId, int organizationRoleId, bool isAdmin);

        bool MoveGroup(int groupId, int toGroupId);

        User GetUserByUserId(int userId);

        Group GetGroupByGroupId(int id);

        Group GetGroupByPath(string path);

        string GetGroupNumberPath(int groupId);

        OrganizationRole GetOrganizationRoleById(int organizationRoleId);

        UserPreferences GetUserPreferences(int userId);

        void SetUserPreferences(int userId, UserPreferences userPreferences);

        void SetUserPassword(int userId, string password, UserPasswordFormat passwordFormat);

        void UpdateUserGMT(int userId, double userGMT);

        IEnumerable<Group> GetMemberOf(int userId);

        IEnumerable<Member> GetMembers(int groupId);

        /// <summary>
        /// Yields an int paired with a Guid for each match at the requested escalation level
        /// (Direct, X2, X3 or Top) and organisation role.
        /// </summary>
        IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId);

        IEnumerable<int> GetUsersOfOUManager(int userId);

        IEnumerable<OrganizationRole> GetOrganizationRoles();

        IEnumerable<OrganizationRole> GetGroupUserRoles(int groupId);

        IEnumerable<User> GetUsersByDisplayName(string displayName, ObsSearchFilter filter);

        IEnumerable<User> GetUsersByUserName(string userName);

        IEnumerable<User> GetUsersByEmail(string email);

        IEnumerable<User> GetUsersByUserNameAndDomainName(string userName, string domainName);

        IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter);

        IEnumerable<Group> GetUserParentGroups(int userId, int level);

        Guid GetDefaultCalendar();

        Group GetParentGroup(int childGroupId);

        IEnumerable<User> GetAdminsInGroup(int groupId);

        IEnumerable<User> GetUsersInRole(int groupId, int roleId);

        IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId);

        IDictionary<string, int> GetProductValues();

        bool IsExistsUsersWithoutRole(int groupId);

        IEnumerable<RoleAssignment> GetUserRoleAssignmentsForGroup(int groupId, int userId);

        /// <summary>
        /// Two overloads: manager of any group, or of one given group.
        /// </summary>
        bool IsUserGroupManager(int userId);

        bool IsUserGroupManager(int userId, int groupId);

        /// <summary>
        /// Manager checks across the hierarchy come in two forms, for a group or for a user.
        /// </summary>
        bool IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId);

        bool IsGroupManagerOfUserInObsHierarchy(int managerId, int userId);

        ObsImage GetUserPicture(int userId);

        /// <summary>
        /// Returns only the update time, separate from the ObsImage that GetUserPicture returns.
        /// </summary>
        DateTime GetUserPictureUpdatedAt(int userId);

        void SetUserPicture(int userId, ObsImage image);

        void SetUserCulture(int userId, string culture);

        /// <summary>
        /// Profile settings are string key and value pairs held per user.
        /// </summary>
        void SetUserProfileSettings(int userId, string key, string value);

        string GetUserProfileSettings(int userId, string key);

        void RemoveUserProfileSettings(int userId, string key);

        void RemoveUserPicture(int userId);

        /// <summary>
        /// The configured password format is handed back through the out parameter.
        /// </summary>
        void InitializeSettings(out UserPasswordFormat passwordFormat);

        void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments);

        void UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments);

        void AddUserRoleToGroup(int groupId, int userId, int roleId);

        void DeleteUserRoleFromGroup(int groupId, int userId, int roleId);

        void SetUserAsGroupManager(int groupId, int userId);

        void RevokeUserAsGroupManager(int groupId, int userId);

        OrganizationRole GetOrganizationRoleByName(string name);

        /// <summary>
        /// These role checks match the role by its name, not by its id.
        /// </summary>
        bool IsUserInRoleInGroup(int groupId, int userId, string name);

        bool IsUserInRoleInObsSubTree(int groupId, int userId, string name);

        bool IsUserMemberInObsSubTree(int groupId, int userId);

        bool IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName);

        /// <summary>
        /// This overload adds an alias and a distinct flag to the role name and description.
        /// </summary>
        OrganizationRole CreateOrganizationRole(
            string roleName, 
            string roleAlias, 
            string roleDescription, 
            bool isDistinct);

        IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly);

        IEnumerable<Group> GetGroupObsSubTree(int groupId);

        /// <summary>
        /// Extended properties come back as a name-to-value dictionary, the same shape that
        /// CreateUser and CreateGroup accept.
        /// </summary>
        IDictionary<string, object> GetGroupExtendedProperties(int groupId);

        void GroupSchemaChanged();

        IDictionary<string, object> GetUserExtendedProperties(int userId);

        void UserSchemaChanged();

        IEnumerable<Group> GetGroupsInObsSubTreeByUserRole(int groupId, int userId, string roleName);
    }
}
