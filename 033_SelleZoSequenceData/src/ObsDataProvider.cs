/*
 * Defines an abstract base for back ends that store users, groups, organization roles, role
 * assignments, pictures and profile settings. Each IObsDataProvider member written here is an
 * explicit interface implementation that passes its arguments unchanged to an internal abstract
 * method, so subclasses supply all the behaviour. Initialize builds a DataProvider from
 * configuration and stores it, and subclasses reach it through the Provider property. Provider is
 * therefore null until Initialize has run. The protected reader helpers turn the current row of an
 * IDataReader into User, Group, UserPreferences and OrganizationRole objects, and subclasses may
 * override them.
 */
namespace SelleZo.Sequence.Data
{
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Providers;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Reflection;

    /// <summary>
    /// The abstract members are internal, so only types in the same assembly can override them.
    /// Outside callers work only through IObsDataProvider or IDataProvider, whose explicit
    /// implementations below call the internal methods.
    /// </summary>
    internal abstract class ObsDataProvider : IObsDataProvider, IDataProvider
    {
        /// <summary>
        /// Holds the data access object that Initialize creates. It is null until Initialize runs,
        /// and a later Initialize call replaces it. Subclasses read it only through Provider.
        /// </summary>
        private DataProvider provider;

        #region Abstract Members

        /// <summary>
        /// The result comes back two ways: the created User as the return value and an outcome code
        /// in the out status. The interface forwarder hands its own out parameter straight through,
        /// so whatever this method assigns reaches the interface caller.
        /// </summary>
        internal abstract User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password, UserPasswordFormat passwordFormat, string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive, Guid calendarId, int startPageId, IDictionary<string, object> extendedProperties, out MemberUpdateStatus status);
        internal abstract Group CreateGroup(string name, int parentGroupId, bool isDepartment, bool isRelease, string email, bool inheritPermsFromParent, Guid calendarId, IDictionary<string, object> extendedProperties);
        internal abstract MemberUpdateStatus UpdateUser(User user);
        internal abstract bool UpdateGroup(Group group);
        internal abstract bool UpdateOrganizationRole(OrganizationRole organizationRole);
        internal abstract bool DeleteUser(int userId);
        /// <summary>
        /// The checkSubgroups flag is passed along untouched by the interface forwarder. How a
        /// subclass treats it is up to that subclass.
        /// </summary>
        internal abstract bool DeleteGroup(int groupId, bool checkSubgroups);
        /// <summary>
        /// Deletes by role name. The obsolete overload further down deletes by numeric id, so the
        /// argument type decides which one a call reaches.
        /// </summary>
        internal abstract bool DeleteOrganizationRole(string name);
        internal abstract bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData);
        internal abstract bool RemoveUserFromGroup(int userId, int groupId);
        internal abstract bool MoveUser(int userId, int fromGroupId, int toGroupId, int organizationRoleId, bool isAdmin);
        internal abstract bool MoveGroup(int groupId, int toGroupId);
        internal abstract void UpdateUserGMT(int userId, double userGMT);
        internal abstract void SetUserPreferences(int userId, UserPreferences userPreferences);
        internal abstract void SetUserPassword(int userId, string password, UserPasswordFormat passwordFormat);
        internal abstract MemberUpdateStatus SetGlobalAdministrator(int userId, bool isGlobalAdmin);
        internal abstract MemberUpdateStatus SetDeveloper(int userId, bool isDeveloper);
        internal abstract User GetUserByUserId(int userId);
        internal abstract Group GetParentGroup(int childGroupId);
        internal abstract UserPreferences GetUserPreferences(int userId);
        internal abstract Group GetGroupByGroupId(int groupId);
        internal abstract Group GetGroupByPath(string path);
        internal abstract OrganizationRole GetOrganizationRoleById(int organizationRoleId);
        /// <summary>
        /// Returns pairs of an int and a Guid. The forwarder returns the sequence as given and adds
        /// no buffering or filtering, so any deferred execution in a subclass's sequence still
        /// applies to interface callers.
        /// </summary>
        internal abstract IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId);
        internal abstract IEnumerable<int> GetUsersOfOUManager(int userId);
        internal abstract IEnumerable<Group> GetMemberOf(int userId);
        internal abstract IEnumerable<Member> GetMembers(int groupId);
        internal abstract IEnumerable<OrganizationRole> GetOrganizationRoles();
        internal abstract IEnumerable<OrganizationRole> GetGroupUserRoles(int groupId);
        internal abstract IEnumerable<User> GetUsersByDisplayName(string displayName, ObsSearchFilter filter);
        internal abstract IEnumerable<User> GetUsersByUserName(string userName);
        internal abstract IEnumerable<User> GetUsersByUserNameAndDomainName(string userName, string domainName);
        internal abstract IEnumerable<User> GetUsersByEmail(string email);
        internal abstract IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter);
        internal abstract IEnumerable<Group> GetUserParentGroups(int userId, int level);
        internal abstract IEnumerable<User> GetAdminsInGroup(int groupId);
        internal abstract IEnumerable<User> GetUsersInRole(int groupId, int roleId);
        internal abstract IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId);
        internal abstract Guid GetDefaultCalendar();
        /// <summary>
        /// Returns a name-to-integer map built by the subclass. This class neither checks nor
        /// copies the map before handing it to interface callers.
        /// </summary>
        internal abstract IDictionary<string, int> GetProductValues();
        internal abstract bool IsExistsUsersWithoutRole(int groupId);
        internal abstract IEnumerable<RoleAssignment> GetUserRoleAssignmentsForGroup(int groupId, int userId);
        internal abstract bool IsUserGroupManager(int userId);
        internal abstract bool IsUserGroupManager(int userId, int groupId);
        internal abstract bool IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId);
        internal abstract bool IsGroupManagerOfUserInObsHierarchy(int managerId, int userId);
        internal abstract ObsImage GetUserPicture(int userId);
        internal abstract DateTime GetUserPictureUpdatedAt(int userId);
        internal abstract void SetUserPicture(int userId, ObsImage image);
        internal abstract void SetUserCulture(int userId, string culture);
        internal abstract void SetUserProfileSettings(int userId, string key, string value);
        internal abstract void RemoveUserProfileSettings(int userId, string key);
        internal abstract string GetUserProfileSettings(int userId, string key);
        internal abstract void RemoveUserPicture(int userId);
        /// <summary>
        /// Sets the password format through an out parameter. The interface forwarder writes the
        /// value straight into the caller's variable.
        /// </summary>
        internal abstract void InitializeSettings(out UserPasswordFormat passwordFormat);
        /// <summary>
        /// Spelled with "Assigment" as it stands. The interface forwarder uses the same spelling,
        /// so renaming it means changing both declarations and IObsDataProvider.
        /// </summary>
        internal abstract void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments);
        internal abstract void UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments);
        internal abstract void AddUserRoleToGroup(int groupId, int userId, int roleId);
        internal abstract void DeleteUserRoleFromGroup(int groupId, int userId, int roleId);
        internal abstract void SetUserAsGroupManager(int groupId, int userId);
        internal abstract void RevokeUserAsGroupManager(int groupId, int userId);
        internal abstract OrganizationRole GetOrganizationRoleByName(string name);
        internal abstract bool IsUserInRoleInGroup(int groupId, int userId, string name);
        internal abstract bool IsUserInRoleInObsSubTree(int groupId, int userId, string name);
        internal abstract bool IsUserMemberInObsSubTree(int groupId, int userId);
        internal abstract bool IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName);
        /// <summary>
        /// Four-argument form of role creation. It sits beside the obsolete two-argument overload,
        /// and overload resolution on the argument count picks between them.
        /// </summary>
        internal abstract OrganizationRole CreateOrganizationRole(string roleName, string roleAlias, string roleDescription, bool isDistinct);
        internal abstract IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly);
        internal abstract IEnumerable<Group> GetGroupObsSubTree(int groupId);
        internal abstract string GetGroupNumberPath(int groupId);
        internal abstract IDictionary<string, object> GetGroupExtendedProperties(int groupId);
        internal abstract void GroupSchemaChanged();
        internal abstract IDictionary<string, object> GetUserExtendedProperties(int userId);
        internal abstract void UserSchemaChanged();
        /// <summary>
        /// Nothing in this class forwards this method through IObsDataProvider. Only code in the
        /// same assembly that holds a reference typed as this class, or a subclass, can call it.
        /// </summary>
        internal abstract DbTableSchema GetTableSchema(string tableName);
        internal abstract IEnumerable<Group> GetGroupsInObsSubTreeByUserRole(int groupId, int userId, string roleName);

        #endregion

        #region Public Methods

        #region Obsolete members

        /// <summary>
        /// The obsolete two-argument creation method is still abstract, so every concrete subclass
        /// must still implement it for the interface member below to work.
        /// </summary>
        [Obsolete]
        internal abstract OrganizationRole CreateOrganizationRole(string roleName, string roleDescription);
        [Obsolete]
        internal abstract bool DeleteOrganizationRole(int organizationRoleId);
        /// <summary>
        /// Marked Obsolete to match the interface member. The call resolves to the abstract
        /// two-argument overload, not the four-argument one.
        /// </summary>
        [Obsolete]
        OrganizationRole IObsDataProvider.CreateOrganizationRole(string roleName, string roleDescription)
        {
            return this.CreateOrganizationRole(roleName, roleDescription);
        }

        /// <summary>
        /// The interface calls the parameter userRoleId, but the value is an int, so the call
        /// resolves to the obsolete int overload rather than the string-name
        /// DeleteOrganizationRole.
        /// </summary>
        [Obsolete]
        bool IObsDataProvider.DeleteOrganizationRole(int userRoleId)
        {
            return this.DeleteOrganizationRole(userRoleId);
        }

        #endregion

        /// <summary>
        /// Creates the DataProvider through DataProviderFactory from the given configuration and
        /// stores it in the field. Calling this again discards the previous instance and keeps the
        /// new one.
        /// </summary>
        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        /// <summary>
        /// The explicit IDataProvider implementation calls the public Initialize. Callers holding
        /// either the class or the interface therefore run the same code and set the same field.
        /// </summary>
        void IDataProvider.Initialize(NameValueCollection config)
        {
            this.Initialize(config);
        }

        /// <summary>
        /// Inside the class, this.CreateUser finds the internal abstract member, because an
        /// explicit interface implementation cannot be named directly. The call therefore does not
        /// loop back into this method. Every forwarder below relies on the same rule.
        /// </summary>
        User IObsDataProvider.CreateUser(string firstName, string lastName, string useName, string email, string domain, string password, UserPasswordFormat passwordFormat, string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive, Guid calendarId, int startPageId, IDictionary<string, object> extendedProperties, out MemberUpdateStatus status)
        {
            return this.CreateUser(firstName, lastName, useName, email, domain, password, passwordFormat, language, timeZoneId, organizationRoleId, isGlobalAdmin, isDeveloper, isActive, calendarId, startPageId, extendedProperties, out status);
        }

        Group IObsDataProvider.CreateGroup(string name, int parentGroupId, bool isDepartment, bool isRelease, string email, bool inheritPermsFromParent, Guid calendarId, IDictionary<string, object> extendedProperties)
        {
            return this.CreateGroup(name, parentGroupId, isDepartment, isRelease, email, inheritPermsFromParent, calendarId, extendedProperties);
        }

        MemberUpdateStatus IObsDataProvider.UpdateUser(User user)
        {
            return this.UpdateUser(user);
        }

        bool IObsDataProvider.UpdateGroup(Group group)
        {
            return this.UpdateGroup(group);
        }

        /// <summary>
        /// The interface names the parameter userRole while the abstract method uses
        /// organizationRole. Only the name differs, and the object passes through as is.
        /// </summary>
        bool IObsDataProvider.UpdateOrganizationRole(OrganizationRole userRole)
        {
            return this.UpdateOrganizationRole(userRole);
        }

        bool IObsDataProvider.DeleteUser(int userId)
        {
            return this.DeleteUser(userId);
        }

        bool IObsDataProvider.DeleteGroup(int groupId, bool checkSubgroups)
        {
            return this.DeleteGroup(groupId, checkSubgroups);
        }

        /// <summary>
        /// The string argument selects the name-based abstract overload, not the obsolete int-based
        /// one above.
        /// </summary>
        bool IObsDataProvider.DeleteOrganizationRole(string name)
        {
            return this.DeleteOrganizationRole(name);
        }

        /// <summary>
        /// The interface's userRoleId lands in the abstract method's organizationRoleId parameter,
        /// in the same position. Keep the order if either signature changes.
        /// </summary>
        bool IObsDataProvider.AddUserToGroup(int userId, int groupId, int userRoleId, bool isAdmin, bool preserveData)
        {
            return this.AddUserToGroup(userId, groupId, userRoleId, isAdmin, preserveData);
        }

        bool IObsDataProvider.RemoveUserFromGroup(int userId, int groupId)
        {
            return this.RemoveUserFromGroup(userId, groupId);
        }

        void IObsDataProvider.UpdateUserGMT(int userId, double userGMT)
        {
            this.UpdateUserGMT(userId, userGMT);
        }

        /// <summary>
        /// Passes the source group, target group, role id and admin flag through in their declared
        /// order. Any check that the user is really in fromGroupId belongs to the subclass.
        /// </summary>
        bool IObsDataProvider.MoveUser(int userId, int fromGroupId, int toGroupId, int userRoleId, bool isAdmin)
        {
            return this.MoveUser(userId, fromGroupId, toGroupId, userRoleId, isAdmin);
        }

        bool IObsDataProvider.MoveGroup(int groupId, int toGroupId)
        {
            return this.MoveGroup(groupId, toGroupId);
        }

        void IObsDataProvider.SetUserPreferences(int userId, UserPreferences userPreferences)
        {
            this.SetUserPreferences(userId, userPreferences);
        }

        void IObsDataProvider.SetUserPassword(int userId, string password, UserPasswordFormat passwordFormat)
        {
            this.SetUserPassword(userId, password, passwordFormat);
        }

        IDictionary<string, object> IObsDataProvider.GetGroupExtendedProperties(int groupId)
        {
            return this.GetGroupExtendedProperties(groupId);
        }

        IDictionary<string, object> IObsDataProvider.GetUserExtendedProperties(int userId)
        {
            return this.GetUserExtendedProperties(userId);
        }

        MemberUpdateStatus IObsDataProvider.SetGlobalAdministrator(int userId, bool isGlobalAdmin)
        {
            return this.SetGlobalAdministrator(userId, isGlobalAdmin);
        }

        MemberUpdateStatus IObsDataProvider.SetDeveloper(int userId, bool isDeveloper)
        {
            return this.SetDeveloper(userId, isDeveloper);
        }

        User IObsDataProvider.GetUserByUserId(int userId)
        {
            return this.GetUserByUserId(userId);
        }

        UserPreferences IObsDataProvider.GetUserPreferences(int userId)
        {
            return this.GetUserPreferences(userId);
        }

        Group IObsDataProvider.GetGroupByGroupId(int groupId)
        {
            return this.GetGroupByGroupId(groupId);
        }

        Group IObsDataProvider.GetGroupByPath(string path)
        {
            return this.GetGroupByPath(path);
        }

        OrganizationRole IObsDataProvider.GetOrganizationRoleById(int organizationRoleId)
        {
            return this.GetOrganizationRoleById(organizationRoleId);
        }

        Group IObsDataProvider.GetParentGroup(int childGroupId)
        {
            return this.GetParentGroup(childGroupId);
        }

        IEnumerable<Group> IObsDataProvider.GetMemberOf(int userId)
        {
            return this.GetMemberOf(userId);
        }

        IEnumerable<Member> IObsDataProvider.GetMembers(int groupId)
        {
            return this.GetMembers(groupId);
        }

        /// <summary>
        /// Forwards the escalation level and role id unchanged and returns the subclass's sequence
        /// without enumerating it.
        /// </summary>
        IEnumerable<Pair<int, Guid>> IObsDataProvider.GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId)
        {
            return this.GetHierarchyRoleUserId(userId, escalationLevel, organizationRoleId);
        }

        IEnumerable<int> IObsDataProvider.GetUsersOfOUManager(int userId)
        {
            return this.GetUsersOfOUManager(userId);
        }

        IEnumerable<OrganizationRole> IObsDataProvider.GetOrganizationRoles()
        {
            return this.GetOrganizationRoles();
        }

        IEnumerable<OrganizationRole> IObsDataProvider.GetGroupUserRoles(int groupId)
        {
            return this.GetGroupUserRoles(groupId);
        }

        IEnumerable<User> IObsDataProvider.GetUsersByDisplayName(string displayName, ObsSearchFilter filter)
        {
            return this.GetUsersByDisplayName(displayName, filter);
        }

        IEnumerable<User> IObsDataProvider.GetUsersByUserName(string userName)
        {
            return this.GetUsersByUserName(userName);
        }

        IEnumerable<User> IObsDataProvider.GetUsersByUserNameAndDomainName(string userName, string domainName)
        {
            return this.GetUsersByUserNameAndDomainName(userName, domainName);
        }

        IEnumerable<User> IObsDataProvider.GetUsersByEmail(string email)
        {
            return this.GetUsersByEmail(email);
        }

        IEnumerable<Group> IObsDataProvider.GetGroupsByGroupName(string groupName, ObsSearchFilter filter)
        {
            return this.GetGroupsByGroupName(groupName, filter);
        }

        IEnumerable<Group> IObsDataProvider.GetUserParentGroups(int userId, int level)
        {
            return this.GetUserParentGroups(userId, level);
        }

        IEnumerable<User> IObsDataProvider.GetAdminsInGroup(int groupId)
        {
            return this.GetAdminsInGroup(groupId);
        }

        IEnumerable<User> IObsDataProvider.GetUsersInRole(int groupId, int roleId)
        {
            return this.GetUsersInRole(groupId, roleId);
        }

        IEnumerable<RoleAssignment> IObsDataProvider.GetRoleAssignmentsForGroup(int groupId)
        {
            return this.GetRoleAssignmentsForGroup(groupId);
        }

        Guid IObsDataProvider.GetDefaultCalendar()
        {
            return this.GetDefaultCalendar();
        }

        IDictionary<string, int> IObsDataProvider.GetProductValues()
        {
            return this.GetProductValues();
        }

        bool IObsDataProvider.IsExistsUsersWithoutRole(int groupId)
        {
            return this.IsExistsUsersWithoutRole(groupId);
        }

        /// <summary>
        /// Two IsUserGroupManager overloads exist, and the interface forwards each one to the
        /// abstract member with the same parameters. This one-argument form checks the user without
        /// naming a group.
        /// </summary>
        bool IObsDataProvider.IsUserGroupManager(int userId)
        {
            return this.IsUserGroupManager(userId);
        }

        IEnumerable<RoleAssignment> IObsDataProvider.GetUserRoleAssignmentsForGroup(int groupId, int userId)
        {
            return this.GetUserRoleAssignmentsForGroup(groupId, userId);
        }

        bool IObsDataProvider.IsUserGroupManager(int userId, int groupId)
        {
            return this.IsUserGroupManager(userId, groupId);
        }

        bool IObsDataProvider.IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId)
        {
            return this.IsGroupManagerOfGroupInObsHierarchy(userId, groupId);
        }

        bool IObsDataProvider.IsGroupManagerOfUserInObsHierarchy(int managerId, int userId)
        {
            return this.IsGroupManagerOfUserInObsHierarchy(managerId, userId);
        }

        bool IObsDataProvider.IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName)
        {
            return this.IsUserInRoleForSolutionAndGroup(userId, groupId, rootGroupId, roleName);
        }

        ObsImage IObsDataProvider.GetUserPicture(int userId)
        {
            return this.GetUserPicture(userId);
        }

        DateTime IObsDataProvider.GetUserPictureUpdatedAt(int userId)
        {
            return this.GetUserPictureUpdatedAt(userId);
        }

        void IObsDataProvider.SetUserPicture(int userId, ObsImage image)
        {
            this.SetUserPicture(userId, image);
        }

        void IObsDataProvider.SetUserCulture(int userId, string culture)
        {
            this.SetUserCulture(userId, culture);
        }

        void IObsDataProvider.SetUserProfileSettings(int userId, string key, string value)
        {
            this.SetUserProfileSettings(userId, key, value);
        }

        string IObsDataProvider.GetUserProfileSettings(int userId, string key)
        {
            // Written without "this.", but simple name lookup inside the class still finds the
            // internal abstract method and not the explicit interface member. It behaves the same
            // as the other forwarders.
            return GetUserProfileSettings(userId, key);
        }

        void IObsDataProvider.RemoveUserProfileSettings(int userId, string key)
        {
            this.RemoveUserProfileSettings(userId, key);
        }

        void IObsDataProvider.RemoveUserPicture(int userId)
        {
            this.RemoveUserPicture(userId);
        }

        /// <summary>
        /// The out parameter flows straight through: the abstract method assigns it, and that
        /// assignment is what the interface caller sees.
        /// </summary>
        void IObsDataProvider.InitializeSettings(out UserPasswordFormat passwordFormat)
        {
            this.InitializeSettings(out passwordFormat);
        }

        void IObsDataProvider.AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments)
        {
            this.AddRoleAssigmentsToGroup(groupId, roleAssignments);
        }

        void IObsDataProvider.UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments)
        {
            this.UpdateUserRoleAssigmentsInGroup(groupId, userId, roleAssignments);
        }

        void IObsDataProvider.AddUserRoleToGroup(int groupId, int userId, int roleId)
        {
            this.AddUserRoleToGroup(groupId, userId, roleId);
        }

        void IObsDataProvider.DeleteUserRoleFromGroup(int groupId, int userId, int roleId)
        {
            this.DeleteUserRoleFromGroup(groupId, userId, roleId);
        }

        OrganizationRole IObsDataProvider.GetOrganizationRoleByName(string name)
        {
            return this.GetOrganizationRoleByName(name);
        }

        bool IObsDataProvider.IsUserInRoleInGroup(int groupId, int userId, string name)
        {
            return this.IsUserInRoleInGroup(groupId, userId, name);
        }

        bool IObsDataProvider.IsUserInRoleInObsSubTree(int groupId, int userId, string name)
        {
            return this.IsUserInRoleInObsSubTree(groupId, userId, name);
        }

        bool IObsDataProvider.IsUserMemberInObsSubTree(int groupId, int userId)
        {
            return this.IsUserMemberInObsSubTree(groupId, userId);
        }

        void IObsDataProvider.SetUserAsGroupManager(int groupId, int userId)
        {
            this.SetUserAsGroupManager(groupId, userId);
        }

        void IObsDataProvider.RevokeUserAsGroupManager(int groupId, int userId)
        {
            this.RevokeUserAsGroupManager(groupId, userId);
        }

        OrganizationRole IObsDataProvider.CreateOrganizationRole(string roleName, string roleAlias, string roleDescription, bool isDistinct)
        {
            return this.CreateOrganizationRole(roleName, roleAlias, roleDescription, isDistinct);
        }

        IEnumerable<Group> IObsDataProvider.GetObsSubTree(int userId, string parent, bool readOnly)
        {
            return this.GetObsSubTree(userId, parent, readOnly);
        }

        IEnumerable<Group> IObsDataProvider.GetGroupObsSubTree(int groupId)
        {
            return this.GetGroupObsSubTree(groupId);
        }

        string IObsDataProvider.GetGroupNumberPath(int groupId)
        {
            return this.GetGroupNumberPath(groupId);
        }

        /// <summary>
        /// Passes a schema-change notice on to the subclass. Any per-schema caching that must be
        /// refreshed lives there.
        /// </summary>
        void IObsDataProvider.GroupSchemaChanged()
        {
            this.GroupSchemaChanged();
        }

        void IObsDataProvider.UserSchemaChanged()
        {
            this.UserSchemaChanged();
        }

        IEnumerable<Group> IObsDataProvider.GetGroupsInObsSubTreeByUserRole(int groupId, int userId, string roleName)
        {
            return this.GetGroupsInObsSubTreeByUserRole(groupId, userId, roleName);
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Reads the reader's current row, so the caller must already have advanced it with Read.
        /// Each column is fetched by name through the Get&lt;T&gt; helper, and a missing column or
        /// a type mismatch throws inside the try block.
        /// </summary>
        protected virtual User CreateUserFromReader(IDataReader reader)
        {
            User user = null;

            try
            {
                // Read ahead of the object initializer because the initializer picks between two
                // time zone sources based on this value.
                String timeZoneId = reader.Get<String>("TimeZoneId");

                // The User constructor takes the id and a preferences object built from the same
                // row. StartPageId is read as a short, so the column must be readable as that
                // type.
                user = new User(reader.Get<int>("UserId"),
                    new UserPreferences
                    {
                        StartPageId = reader.Get<short>("StartPageId"),
                        StartPageUrl = reader.Get<string>("StartPageUrl")
                    })
                {
                    UserName = reader.Get<string>("UserName"),
                    FirstName = reader.Get<string>("UserFirstName"),
                    LastName = reader.Get<string>("UserLastName"),
                    Email = reader.Get<string>("EmailAddress"),
                    Domain = reader.Get<string>("Domain"),
                    IsAdministrator = reader.Get<bool>("IsGlobalAdmin"),
                    IsDeveloper = reader.Get<bool>("IsDeveloper"),
                    Culture = GlobalizationInfo.CreateCulture(reader.Get<string>("Culture")),
                    TimeZone = String.IsNullOrEmpty(timeZoneId) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId),
                    Title = reader.Get<int>("Title"),
                    UserGmt = reader.Get<double>("UserGmt"),
                    CalendarId = reader.Get<Guid>("CalendarId"),
                    IsActive = reader.Get<bool>("IsActive")
                };

            }
            catch (Exception e)
            {
                // DbException returns an exception object that this line throws. Only the caught
                // exception's message text is carried into it. Unlike the group reader, the
                // original exception is not passed on as an inner exception.
                throw Sequence.Data.Utility.DbThrowUtil.DbException(e.Message + "An error was encountered when trying to retrieve user information from the database.");
            }

            // Reached only when the whole initializer succeeded, so this never returns null: every
            // failure leaves through the throw above.
            return user;
        }

        /// <summary>
        /// Maps group columns, most of them prefixed "fld", onto a Group. As with the user reader,
        /// the caller positions the reader, and any read failure is turned into a database
        /// exception.
        /// </summary>
        protected virtual Group CreateGroupFromReader(IDataReader reader)
        {
            Group group = null;

            try
            {
                group = new Group()
                {
                    GroupId = reader.Get<int>("GroupId"),
                    Level = reader.Get<int>("fldLevel"),
                    DisplayName = reader.Get<string>("fldName"),
                    Email = reader.Get<string>("fldMailbox"),
                    IsDepartment = reader.Get<bool>("fldDepartment"),
                    IsActiveDirectoryGroup = reader.Get<bool>("fldIsAdGroup"),
                    IsFromActiveDirectory = reader.Get<bool>("fldIsFromAd"),
                    CalendarId = reader.Get<Guid>("fldCalendarId"),
                    Path = reader.Get<string>("fldPath")
                };
            }
            catch (Exception e)
            {
                // Passes the caught exception along as the inner exception, so its stack trace
                // survives alongside the fixed message.
                throw Sequence.Data.Utility.DbThrowUtil.DbException("An error was encountered when trying to retrieve group from the database.", e);
            }

            return group;
        }

        /// <summary>
        /// Builds preferences from the same two columns that CreateUserFromReader uses for its
        /// nested UserPreferences, so a change to those column names must be made in both places.
        /// </summary>
        protected virtual UserPreferences CreateUserPreferencesFromReader(IDataReader reader)
        {
            UserPreferences userPreferences = null;

            try
            {
                userPreferences = new UserPreferences()
                {
                    StartPageId = reader.Get<short>("StartPageId"),
                    StartPageUrl = reader.Get<String>("StartPageUrl")
                };
            }
            catch (Exception)
            {
                // The original exception is discarded entirely. The thrown exception carries only
                // this fixed message.
                throw Sequence.Data.Utility.DbThrowUtil.DbException("An error was encountered when trying to retrieve user preferences from the database.");
            }

            return userPreferences;
        }

        /// <summary>
        /// Builds a role from six columns read in order. If any read or the constructor throws, the
        /// exception is discarded and null is returned. Callers therefore get null rather than an
        /// exception for a bad row.
        /// </summary>
        protected virtual OrganizationRole CreateUserRoleFromReader(IDataReader reader)
        {
            OrganizationRole userRole = null;

            try
            {
                userRole = new OrganizationRole(reader.Get<int>("RoleId"), reader.Get<string>("RoleName"), reader.Get<string>("RoleTitle"), reader.Get<string>("RoleDescription"), reader.Get<Boolean>("IsDistinct"), reader.Get<Boolean>("IsSystem"));
            }
            catch
            {
            }

            return userRole;
        }

        /// <summary>
        /// Read-only access for subclasses to the DataProvider set by Initialize. It returns null
        /// if Initialize has not been called.
        /// </summary>
        protected DataProvider Provider
        {
            get
            {
                return this.provider;
            }
        }

        #endregion
    }
}
