/*
 * Declares the Obs service. Users, groups and organization roles are created, updated, deleted and
 * moved, and membership, role assignments and group managers are maintained. Lookups go by id,
 * path, name, email or hierarchy. IObsService holds the core set. IObsService2 adds group manager
 * checks, IObsService3 adds role-by-name and subtree operations, and IObsService4 adds lookup by
 * user name and domain. Older overloads stay marked Obsolete beside their replacements.
 */
namespace SelleZo.Sequence.Runtime
{
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;

    public interface IObsService
    {
        /// <summary>
        /// Takes a date format id and user and developer maximums. Calls raise a compiler warning
        /// that names another overload.
        /// </summary>
        [Obsolete("Use the other overload instead.")]
        User CreateUser(string firstName, string lastName, string useName,
            string email, string domain, string password,
            string language, int organizationRoleId, int dateFormatId,
            bool isGlobalAdmin, bool isActive, Guid calendarId,
            int maxNumOfUsers, int maxNumOfDevelopers, int startPageId);

        /// <summary>
        /// Marked Obsolete with no message. Compared with the overload below, it lacks a time zone
        /// id.
        /// </summary>
        [Obsolete]
        User CreateUser(string firstName, string lastName, string useName,
            string email, string domain, string password,
            string language, int organizationRoleId,
            bool isGlobalAdmin, bool isDeveloper, bool isActive,
            Guid calendarId, int startPageId);
               

        /// <summary>
        /// The overload with no Obsolete mark: it takes a timeZoneId string and drops the date
        /// format id and the user and developer maximums.
        /// </summary>
        User CreateUser(string firstName, string lastName, string useName,
            string email, string domain, string password,
            string language, string timeZoneId, int organizationRoleId,
            bool isGlobalAdmin, bool isDeveloper, bool isActive,
            Guid calendarId, int startPageId);        

        /// <summary>
        /// Takes the parent group id, department and release switches, an email, permission
        /// inheritance and a calendar Guid.
        /// </summary>
        Group CreateGroup(string name, int parentGroupId, bool isDepartment,
            bool isRelease, string email, bool inheritPermissions,
            Guid calendarId);

        OrganizationRole CreateOrganizationRole(string roleName, string roleDescription);
        
        /// <summary>
        /// The obsolete form carries user and developer maximums and returns a Boolean, while the
        /// replacement below returns nothing.
        /// </summary>
        [Obsolete("Use UpdateUser(User user) instead.")]
        bool UpdateUser(User user, int maxNumOfUsers, int maxNumOfDevelopers);
        void UpdateUser(User user);
        void SetGlobalAdministrator(int userId, bool isGlobalAdmin);
        void SetDeveloper(int userId, bool isDeveloper);
        bool UpdateGroup(Group group);
        bool UpdateOrganizationRole(OrganizationRole organizationRole);

        bool DeleteUser(int userId);
        /// <summary>
        /// The checkSubgroups flag is passed with the group id.
        /// </summary>
        bool DeleteGroup(int groupId, bool checkSubgroups);
        /// <summary>
        /// Marked Obsolete without a message. IObsService3 declares a DeleteOrganizationRole that
        /// takes the role name.
        /// </summary>
        [Obsolete]
        bool DeleteOrganizationRole(int organizationRoleId);

        /// <summary>
        /// Takes a role, an admin flag and a preserveData switch with the membership.
        /// </summary>
        bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData);
        bool RemoveUserFromGroup(int userId, int groupId);
        /// <summary>
        /// Carries a role and an admin flag for the target group.
        /// </summary>
        bool MoveUser(int userId, int fromGroupId, int toGroupId, int organizationRoleId, bool isAdmin);
        bool MoveGroup(int groupId, int toGroupId);

        void SetUserPreferences(int userId, UserPreferences userPreferences);

        void SetUserPassword(int userId, string password);
        string EncodePassword(string password);

        /// <summary>
        /// The offset is a double, so a fractional value such as 5.5 can be passed.
        /// </summary>
        void UpdateUserGMT(int userId, double userGMT);

        User GetUserByUserId(int userId);
        Group GetGroupById(int groupId);

        IDictionary<string, object> GetGroupExtendedProperties(int groupId);

        OrganizationRole GetOrganizationRoleById(int organizationRoleId);

        /// <summary>
        /// Takes a path string, and GetGroupNumberPath below returns a string path for a group id.
        /// </summary>
        Group GetGroupByPath(string path);

        UserPreferences GetUserPreferences(int userId);

        IEnumerable<User> GetAdminsInGroup(int groupId);

        IEnumerable<Group> GetMemberOf(Member member);
        IEnumerable<Member> GetMembers(int groupId);

        /// <summary>
        /// Each result pairs an int with a Guid, for a user, an escalation level and an
        /// organization role.
        /// </summary>
        IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId);
        IEnumerable<int> GetUsersOfOUManager(int userId);

        IEnumerable<OrganizationRole> GetGroupUserRoles(int groupId);
        IEnumerable<OrganizationRole> GetOrganizationRoles();

        IEnumerable<User> GetUsersByDisplayName(string displayName);
        IEnumerable<User> GetUsersByDisplayName(string displayName, ObsSearchFilter filter);
        IEnumerable<User> GetUsersByUserName(string userName);
        IEnumerable<User> GetUsersByEmail(string email);

        IEnumerable<Group> GetGroupsByGroupName(string groupName);
        IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter);

        /// <summary>
        /// The level parameter is passed with the user id.
        /// </summary>
        IEnumerable<Group> GetUserParentGroups(int userId, int level);

        Guid GetDefaultCalendar();

        IEnumerable<User> GetUsersInRole(int groupId, int roleId);

        IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId);
        /// <summary>
        /// Adds role assignments to a group, while the next call replaces the set for one user in a
        /// group.
        /// </summary>
        void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments);
        void UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments);
        void AddUserRoleToGroup(int groupId, int userId, int roleId);
        void DeleteUserRoleFromGroup(int groupId, int userId, int roleId);
                
        void SetUserAsGroupManager(int groupId, int userId);
        void RevokeUserAsGroupManager(int groupId, int userId);

        /// <summary>
        /// Takes the parent as a string plus a readOnly switch.
        /// </summary>
        IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly);

        string GetGroupNumberPath(int groupId);
    }

    /// <summary>
    /// Adds group manager checks, either in general or for one group.
    /// </summary>
    public interface IObsService2
    {
        bool IsUserGroupManager(int userId);
        bool IsUserGroupManager(int userId, int groupId);
    }

    /// <summary>
    /// Works on roles by name instead of by id, and adds subtree queries from a root group.
    /// </summary>
    public interface IObsService3
    {
        /// <summary>
        /// Adds an alias and an isDistinct switch to the role fields of IObsService.
        /// </summary>
        OrganizationRole CreateOrganizationRole(string roleName, string roleAlias, string roleDescription, bool isDistinct);

        OrganizationRole GetOrganizationRoleByName(string name);

        bool IsUserInRoleInGroup(int groupId, int userId, string name);
        bool IsUserInRoleInObsSubTree(int groupId, int userId, string name);
        bool IsUserMemberInObsSubTree(int groupId, int userId);
        /// <summary>
        /// Adds a rootGroupId to the group id for the role check.
        /// </summary>
        bool IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName);

        /// <summary>
        /// Deletes the organization role.
        /// </summary>
        /// <param name="name">The role name.</param>
        /// <returns>true if the role was deleted; otherwise, false sice the role was found to be used by a user.</returns>
        bool DeleteOrganizationRole(string name);

        /// <summary>
        /// This is the same as IObsService.CreateGroup, with extended properties added. (The
        /// parameters carry the names the designer's add-group page passes them by.)
        /// </summary>
        Group CreateGroup(string name, int parentGroupId, bool isDepartment,
            bool isRelease, string mailbox, bool inheritsPermissionsFromParent,
            Guid calendarId ,
            System.Collections.Generic.IDictionary<string, object> customProperties);


        IEnumerable<Group> GetGroupObsSubTree(int groupId);

        /// <summary>
        /// Finds groups under a root group where the user holds the named role.
        /// </summary>
        IEnumerable<Group> GetGroupsInObsSubTreeByUserRole(int rootGroupId, int userId, string roleName);
    }
    
    /// <summary>
    /// Narrows a user name search by domain name.
    /// </summary>
    public interface IObsService4
    {
        IEnumerable<User> GetUsersByUserNameAndDomainName(string userName, string domainName);
    }
    
}
