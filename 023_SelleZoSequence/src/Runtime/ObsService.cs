/*
 * Fronts the organization store for the engine. Nearly every member forwards to the
 * IObsDataProvider fetched from the engine on each call, adding argument guards, status checks and
 * change notifications around it. Users and groups are given an ObsContext over the engine before
 * they are returned. Passwords are encoded in a format read from the store once and then cached.
 * Changes to users, groups and roles are announced only after the store reports success. Pictures
 * exist for users only and are resized in memory with System.Drawing on request.
 */
namespace SelleZo.Sequence.Runtime
{
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Providers;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The organization structure service (users, groups, organization roles, managers, pictures
    /// and profile settings) that the engine hands out for <see cref="IObsService"/> and its
    /// companion interfaces. It reads and writes through the <see cref="IObsDataProvider"/> of the
    /// engine's persistence section, attaches the engine to the members it returns, encodes
    /// passwords in the store's password format, and announces changes through the notification
    /// service when the engine has one.
    /// </summary>
    public class ObsService : WorkflowEngineService, IObsService, IObsService2, IObsService3, IObsService4,
        IObsInternalService, IObsPictureService, IObsUserPreferencesService
    {
        /// <summary>
        /// Taken only on the first read of the password format.
        /// </summary>
        readonly object syncRoot = new object();
        /// <summary>
        /// Null until the store has been asked, so "not read yet" is distinct from every format.
        /// </summary>
        UserPasswordFormat? passwordFormat;

        IObsDataProvider Provider
        {
            get { return this.Engine.GetDataProviderWithCheck<IObsDataProvider>(); }
        }

        /// <summary>
        /// The password format the store is set to; read from the store once.
        /// </summary>
        UserPasswordFormat PasswordFormat
        {
            get
            {
                // The outer check avoids locking once the format is known. The inner check stops
                // two threads that raced past it from both reading the store.
                if (this.passwordFormat == null)
                {
                    lock (this.syncRoot)
                    {
                        if (this.passwordFormat == null)
                        {
                            UserPasswordFormat format;
                            // Read once for this service instance. A later change of the format in
                            // the store is not seen by this object.
                            this.Provider.InitializeSettings(out format);
                            this.passwordFormat = format;
                        }
                    }
                }
                return this.passwordFormat.Value;
            }
        }

        #region Users

        [Obsolete("Use the other overload instead.")]
        public User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password,
            string language, int organizationRoleId, int dateFormatId, bool isGlobalAdmin, bool isActive, Guid calendarId,
            int maxNumOfUsers, int maxNumOfDevelopers, int startPageId)
        {
            // The licensed numbers are the store's to check; the limits passed here are not used.
            return CreateUser(firstName, lastName, useName, email, domain, password, language, null, organizationRoleId,
                isGlobalAdmin, false, isActive, calendarId, startPageId, null);
        }

        [Obsolete]
        public User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password,
            string language, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive, Guid calendarId, int startPageId)
        {
            // The time zone and extended properties are passed as null.
            return CreateUser(firstName, lastName, useName, email, domain, password, language, null, organizationRoleId,
                isGlobalAdmin, isDeveloper, isActive, calendarId, startPageId, null);
        }

        public User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password,
            string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive,
            Guid calendarId, int startPageId)
        {
            return CreateUser(firstName, lastName, useName, email, domain, password, language, timeZoneId, organizationRoleId,
                isGlobalAdmin, isDeveloper, isActive, calendarId, startPageId, null);
        }

        public User CreateUser(string firstName, string lastName, string useName, string email, string domain, string password,
            string language, string timeZoneId, int organizationRoleId, bool isGlobalAdmin, bool isDeveloper, bool isActive,
            Guid calendarId, int startPageId, IDictionary<string, object> extendedProperties)
        {
            MemberUpdateStatus status;
            // The password is encoded before it leaves the service, and the format travels with it
            // so the store knows how it was encoded.
            User user = this.Provider.CreateUser(firstName, lastName, useName, email, domain, EncodePassword(password), this.PasswordFormat,
                language, timeZoneId, organizationRoleId, isGlobalAdmin, isDeveloper, isActive, calendarId, startPageId,
                extendedProperties, out status);

            // The status is checked before the null test, so a licence or other failure raises its
            // own exception rather than the "not created" one. Creation sends no change
            // notification.
            CheckStatus(status);
            if (user == null)
                throw new InvalidOperationException("The user '" + useName + "' was not created.");

            return Attach(user);
        }

        [Obsolete("Use UpdateUser(User user) instead.")]
        public bool UpdateUser(User user, int maxNumOfUsers, int maxNumOfDevelopers)
        {
            Guard.ArgumentNotNull("user", user);
            MemberUpdateStatus status = this.Provider.UpdateUser(user);
            if (status == MemberUpdateStatus.Success)
                NotifyChanged(ObsChangeAction.UserUpdated, user.UserId);
            return status == MemberUpdateStatus.Success;
        }

        public void UpdateUser(User user)
        {
            Guard.ArgumentNotNull("user", user);
            // CheckStatus throws before the notification, so listeners hear only of updates that
            // succeeded.
            CheckStatus(this.Provider.UpdateUser(user));
            NotifyChanged(ObsChangeAction.UserUpdated, user.UserId);
        }

        public void SetGlobalAdministrator(int userId, bool isGlobalAdmin)
        {
            // The same check-then-notify order as UpdateUser: the flag change is announced as
            // UserUpdated.
            CheckStatus(this.Provider.SetGlobalAdministrator(userId, isGlobalAdmin));
            NotifyChanged(ObsChangeAction.UserUpdated, userId);
        }

        public void SetDeveloper(int userId, bool isDeveloper)
        {
            CheckStatus(this.Provider.SetDeveloper(userId, isDeveloper));
            NotifyChanged(ObsChangeAction.UserUpdated, userId);
        }

        public bool DeleteUser(int userId)
        {
            // A user the store did not delete is reported as false and announced to nobody.
            bool deleted = this.Provider.DeleteUser(userId);
            if (deleted)
                NotifyChanged(ObsChangeAction.UserDeleted, userId);
            return deleted;
        }

        public void SetUserPreferences(int userId, UserPreferences userPreferences)
        {
            Guard.ArgumentNotNull("userPreferences", userPreferences);
            this.Provider.SetUserPreferences(userId, userPreferences);
        }

        public UserPreferences GetUserPreferences(int userId)
        {
            return this.Provider.GetUserPreferences(userId);
        }

        public void SetUserPassword(int userId, string password)
        {
            // Encoded in the same way as on creation, with the cached format passed alongside.
            this.Provider.SetUserPassword(userId, EncodePassword(password), this.PasswordFormat);
        }

        /// <summary>
        /// The password as the store keeps it: as given (Clear), encrypted by the registered
        /// crypto provider (Encrypted) or hashed by the engine's hash provider (Hashed). Null and
        /// empty passwords are returned as they are.
        /// </summary>
        public string EncodePassword(string password)
        {
            // Null and empty passwords bypass every format, so the store receives them unchanged.
            if (string.IsNullOrEmpty(password))
                return password;

            switch (this.PasswordFormat)
            {
                case UserPasswordFormat.Encrypted:
                    return Cryptography.Encrypt(password);
                case UserPasswordFormat.Hashed:
                    // The hash provider is looked up from the engine's crypto services on every
                    // call.
                    return this.Engine.GetServiceWithCheck<CryptoServices>().HashProvider.ComputeHash(password);
                default:
                    return password;
            }
        }

        public void UpdateUserGMT(int userId, double userGMT)
        {
            this.Provider.UpdateUserGMT(userId, userGMT);
        }

        public User GetUserByUserId(int userId)
        {
            // A user the store does not find comes back as null, since Attach passes null through.
            return Attach(this.Provider.GetUserByUserId(userId));
        }

        public IEnumerable<User> GetUsersByDisplayName(string displayName)
        {
            // The one-argument overload matches the name exactly.
            return GetUsersByDisplayName(displayName, ObsSearchFilter.Exact);
        }

        public IEnumerable<User> GetUsersByDisplayName(string displayName, ObsSearchFilter filter)
        {
            return AttachAll(this.Provider.GetUsersByDisplayName(displayName, filter));
        }

        public IEnumerable<User> GetUsersByUserName(string userName)
        {
            return AttachAll(this.Provider.GetUsersByUserName(userName));
        }

        public IEnumerable<User> GetUsersByEmail(string email)
        {
            return AttachAll(this.Provider.GetUsersByEmail(email));
        }

        public IEnumerable<User> GetUsersByUserNameAndDomainName(string userName, string domainName)
        {
            return AttachAll(this.Provider.GetUsersByUserNameAndDomainName(userName, domainName));
        }

        public IDictionary<string, object> GetUserExtendedProperties(int userId)
        {
            return this.Provider.GetUserExtendedProperties(userId);
        }

        #endregion

        #region Groups

        public Group CreateGroup(string name, int parentGroupId, bool isDepartment, bool isRelease, string email,
            bool inheritPermissions, Guid calendarId)
        {
            return CreateGroup(name, parentGroupId, isDepartment, isRelease, email, inheritPermissions, calendarId, null);
        }

        public Group CreateGroup(string name, int parentGroupId, bool isDepartment, bool isRelease, string email,
            bool inheritPermissions, Guid calendarId, IDictionary<string, object> extendedProperties)
        {
            // Creating a group sends no notification, unlike updating, deleting and moving one.
            return Attach(this.Provider.CreateGroup(name, parentGroupId, isDepartment, isRelease, email, inheritPermissions,
                calendarId, extendedProperties));
        }

        public bool UpdateGroup(Group group)
        {
            Guard.ArgumentNotNull("group", group);
            bool updated = this.Provider.UpdateGroup(group);
            if (updated)
                NotifyChanged(ObsChangeAction.GroupUpdated, group.GroupId);
            return updated;
        }

        public bool DeleteGroup(int groupId, bool checkSubgroups)
        {
            // Whether subgroups are checked before deleting is left to the store through
            // checkSubgroups.
            bool deleted = this.Provider.DeleteGroup(groupId, checkSubgroups);
            if (deleted)
                NotifyChanged(ObsChangeAction.GroupDeleted, groupId);
            return deleted;
        }

        public bool AddUserToGroup(int userId, int groupId, int organizationRoleId, bool isAdmin, bool preserveData)
        {
            // A membership change is announced as an update of the user, not of the group.
            bool added = this.Provider.AddUserToGroup(userId, groupId, organizationRoleId, isAdmin, preserveData);
            if (added)
                NotifyChanged(ObsChangeAction.UserUpdated, userId);
            return added;
        }

        public bool RemoveUserFromGroup(int userId, int groupId)
        {
            bool removed = this.Provider.RemoveUserFromGroup(userId, groupId);
            if (removed)
                NotifyChanged(ObsChangeAction.UserUpdated, userId);
            return removed;
        }

        public bool MoveUser(int userId, int fromGroupId, int toGroupId, int organizationRoleId, bool isAdmin)
        {
            bool moved = this.Provider.MoveUser(userId, fromGroupId, toGroupId, organizationRoleId, isAdmin);
            // A move is announced under the user's id with UserMoved, not as two membership
            // changes.
            if (moved)
                NotifyChanged(ObsChangeAction.UserMoved, userId);
            return moved;
        }

        public bool MoveGroup(int groupId, int toGroupId)
        {
            bool moved = this.Provider.MoveGroup(groupId, toGroupId);
            if (moved)
                NotifyChanged(ObsChangeAction.GroupMoved, groupId);
            return moved;
        }

        public Group GetGroupById(int groupId)
        {
            return Attach(this.Provider.GetGroupByGroupId(groupId));
        }

        public Group GetGroupByPath(string path)
        {
            return Attach(this.Provider.GetGroupByPath(path));
        }

        public string GetGroupNumberPath(int groupId)
        {
            return this.Provider.GetGroupNumberPath(groupId);
        }

        public IDictionary<string, object> GetGroupExtendedProperties(int groupId)
        {
            return this.Provider.GetGroupExtendedProperties(groupId);
        }

        public IEnumerable<Group> GetGroupsByGroupName(string groupName)
        {
            return GetGroupsByGroupName(groupName, ObsSearchFilter.Exact);
        }

        public IEnumerable<Group> GetGroupsByGroupName(string groupName, ObsSearchFilter filter)
        {
            return AttachAll(this.Provider.GetGroupsByGroupName(groupName, filter));
        }

        /// <summary>
        /// The groups a user belongs to; a group belongs to its parent group.
        /// </summary>
        public IEnumerable<Group> GetMemberOf(Member member)
        {
            Guard.ArgumentNotNull("member", member);

            // Users get the store's membership list. Anything else is cast to Group, so a Member
            // of another kind throws InvalidCastException.
            User user = member as User;
            if (user != null)
                return AttachAll(this.Provider.GetMemberOf(user.UserId));

            Group parent = this.Provider.GetParentGroup(((Group)member).GroupId);
            // A group yields a list of zero or one item: its parent, with a context attached.
            return parent == null ? new List<Group>() : new List<Group> { Attach(parent) };
        }

        public IEnumerable<Member> GetMembers(int groupId)
        {
            return AttachAll(this.Provider.GetMembers(groupId));
        }

        public IEnumerable<User> GetAdminsInGroup(int groupId)
        {
            return AttachAll(this.Provider.GetAdminsInGroup(groupId));
        }

        public IEnumerable<Group> GetUserParentGroups(int userId, int level)
        {
            return AttachAll(this.Provider.GetUserParentGroups(userId, level));
        }

        public IEnumerable<Group> GetObsSubTree(int userId, string parent, bool readOnly)
        {
            return AttachAll(this.Provider.GetObsSubTree(userId, parent, readOnly));
        }

        public IEnumerable<Group> GetGroupObsSubTree(int groupId)
        {
            return AttachAll(this.Provider.GetGroupObsSubTree(groupId));
        }

        public IEnumerable<Group> GetGroupsInObsSubTreeByUserRole(int rootGroupId, int userId, string roleName)
        {
            return AttachAll(this.Provider.GetGroupsInObsSubTreeByUserRole(rootGroupId, userId, roleName));
        }

        public Guid GetDefaultCalendar()
        {
            return this.Provider.GetDefaultCalendar();
        }

        #endregion

        #region Organization roles and managers

        public OrganizationRole CreateOrganizationRole(string roleName, string roleDescription)
        {
            // Roles are returned as the store gives them, with no context attached and no
            // notification on creation.
            return this.Provider.CreateOrganizationRole(roleName, roleDescription);
        }

        public OrganizationRole CreateOrganizationRole(string roleName, string roleAlias, string roleDescription, bool isDistinct)
        {
            return this.Provider.CreateOrganizationRole(roleName, roleAlias, roleDescription, isDistinct);
        }

        public bool UpdateOrganizationRole(OrganizationRole organizationRole)
        {
            Guard.ArgumentNotNull("organizationRole", organizationRole);
            bool updated = this.Provider.UpdateOrganizationRole(organizationRole);
            if (updated)
                NotifyRoleChanged(OrganizationRoleChangeAction.RoleUpdated, organizationRole.RoleId, organizationRole.RoleName);
            return updated;
        }

        [Obsolete]
        public bool DeleteOrganizationRole(int organizationRoleId)
        {
            bool deleted = this.Provider.DeleteOrganizationRole(organizationRoleId);
            // Only the id is known here, so the notification carries a null name.
            if (deleted)
                NotifyRoleChanged(OrganizationRoleChangeAction.RoleDeleted, organizationRoleId, null);
            return deleted;
        }

        public bool DeleteOrganizationRole(string name)
        {
            bool deleted = this.Provider.DeleteOrganizationRole(name);
            // Only the name is known here, so listeners get role id 0 together with the name.
            if (deleted)
                NotifyRoleChanged(OrganizationRoleChangeAction.RoleDeleted, 0, name);
            return deleted;
        }

        public OrganizationRole GetOrganizationRoleById(int organizationRoleId)
        {
            return this.Provider.GetOrganizationRoleById(organizationRoleId);
        }

        public OrganizationRole GetOrganizationRoleByName(string name)
        {
            return this.Provider.GetOrganizationRoleByName(name);
        }

        public IEnumerable<OrganizationRole> GetOrganizationRoles()
        {
            return this.Provider.GetOrganizationRoles();
        }

        public IEnumerable<OrganizationRole> GetGroupUserRoles(int groupId)
        {
            return this.Provider.GetGroupUserRoles(groupId);
        }

        public IEnumerable<Pair<int, Guid>> GetHierarchyRoleUserId(int userId, EscalationLevel escalationLevel, int organizationRoleId)
        {
            return this.Provider.GetHierarchyRoleUserId(userId, escalationLevel, organizationRoleId);
        }

        public IEnumerable<int> GetUsersOfOUManager(int userId)
        {
            return this.Provider.GetUsersOfOUManager(userId);
        }

        public IEnumerable<User> GetUsersInRole(int groupId, int roleId)
        {
            return AttachAll(this.Provider.GetUsersInRole(groupId, roleId));
        }

        public IEnumerable<RoleAssignment> GetRoleAssignmentsForGroup(int groupId)
        {
            return this.Provider.GetRoleAssignmentsForGroup(groupId);
        }

        public IEnumerable<RoleAssignment> GetUserRoleAssignmentsForGroup(int groupId, int userId)
        {
            return this.Provider.GetUserRoleAssignmentsForGroup(groupId, userId);
        }

        /// <summary>
        /// Role assignments and manager changes, from here through RevokeUserAsGroupManager, go
        /// straight to the store and send no notification.
        /// </summary>
        public void AddRoleAssigmentsToGroup(int groupId, IEnumerable<RoleAssignment> roleAssignments)
        {
            this.Provider.AddRoleAssigmentsToGroup(groupId, roleAssignments);
        }

        public void UpdateUserRoleAssigmentsInGroup(int groupId, int userId, IEnumerable<RoleAssignment> roleAssignments)
        {
            this.Provider.UpdateUserRoleAssigmentsInGroup(groupId, userId, roleAssignments);
        }

        public void AddUserRoleToGroup(int groupId, int userId, int roleId)
        {
            this.Provider.AddUserRoleToGroup(groupId, userId, roleId);
        }

        public void DeleteUserRoleFromGroup(int groupId, int userId, int roleId)
        {
            this.Provider.DeleteUserRoleFromGroup(groupId, userId, roleId);
        }

        public void SetUserAsGroupManager(int groupId, int userId)
        {
            this.Provider.SetUserAsGroupManager(groupId, userId);
        }

        public void RevokeUserAsGroupManager(int groupId, int userId)
        {
            this.Provider.RevokeUserAsGroupManager(groupId, userId);
        }

        public bool IsUserGroupManager(int userId)
        {
            return this.Provider.IsUserGroupManager(userId);
        }

        public bool IsUserGroupManager(int userId, int groupId)
        {
            return this.Provider.IsUserGroupManager(userId, groupId);
        }

        public bool IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId)
        {
            return this.Provider.IsGroupManagerOfGroupInObsHierarchy(userId, groupId);
        }

        public bool IsGroupManagerOfUserInObsHierarchy(int managerId, int userId)
        {
            return this.Provider.IsGroupManagerOfUserInObsHierarchy(managerId, userId);
        }

        public bool IsUserInRoleInGroup(int groupId, int userId, string name)
        {
            return this.Provider.IsUserInRoleInGroup(groupId, userId, name);
        }

        public bool IsUserInRoleInObsSubTree(int groupId, int userId, string name)
        {
            return this.Provider.IsUserInRoleInObsSubTree(groupId, userId, name);
        }

        public bool IsUserMemberInObsSubTree(int groupId, int userId)
        {
            return this.Provider.IsUserMemberInObsSubTree(groupId, userId);
        }

        public bool IsUserInRoleForSolutionAndGroup(int userId, int groupId, int rootGroupId, string roleName)
        {
            return this.Provider.IsUserInRoleForSolutionAndGroup(userId, groupId, rootGroupId, roleName);
        }

        public bool IsExistsUsersWithoutRole(int groupId)
        {
            return this.Provider.IsExistsUsersWithoutRole(groupId);
        }

        public IDictionary<string, int> GetProductValues()
        {
            return this.Provider.GetProductValues();
        }

        #endregion

        #region Pictures

        public ObsImage GetUserPicture(int userId)
        {
            // The picture exactly as stored, with no resizing.
            return this.Provider.GetUserPicture(userId);
        }

        public ObsImage GetUserPicture(int userId, int? width, int? height)
        {
            // Each call decodes the stored bytes and, unless the size already matches, encodes a
            // new image.
            return Resize(GetUserPicture(userId), width, height);
        }

        public ObsImage GetUserPicture(int userId, Size size)
        {
            // Both dimensions are always given here. Example: Size.Empty asks for 0 by 0, which
            // Resize clamps to a 1 by 1 image.
            return GetUserPicture(userId, size.Width, size.Height);
        }

        public DateTime GetUserPictureUpdatedAt(int userId)
        {
            return this.Provider.GetUserPictureUpdatedAt(userId);
        }

        public void SetUserPicture(int userId, ObsImage image)
        {
            Guard.ArgumentNotNull("image", image);
            this.Provider.SetUserPicture(userId, image);
        }

        public void RemoveUserPicture(int userId)
        {
            this.Provider.RemoveUserPicture(userId);
        }

        /// <summary>
        /// The store keeps pictures of users only, so no group has one.
        /// </summary>
        public ObsImage GetGroupPicture(int groupId)
        {
            return null;
        }

        public ObsImage GetGroupPicture(int groupId, int? width, int? height)
        {
            // GetGroupPicture always returns null, so Resize returns null too.
            return Resize(GetGroupPicture(groupId), width, height);
        }

        public ObsImage GetGroupPicture(int groupId, Size size)
        {
            return GetGroupPicture(groupId, size.Width, size.Height);
        }

        public DateTime GetGroupPictureUpdatedAt(int groupId)
        {
            // MinValue stands for a picture that was never updated.
            return DateTime.MinValue;
        }

        public void SetGroupPicture(int userId, ObsImage image)
        {
            // Always throws, whatever the arguments.
            throw new NotSupportedException("The organization store keeps no group pictures.");
        }

        /// <summary>
        /// The image scaled to the given width and height; a missing dimension follows the
        /// image's proportions, and with neither the image is returned as it is.
        /// </summary>
        static ObsImage Resize(ObsImage image, int? width, int? height)
        {
            // Nothing is decoded when there is no image, no content, or no dimension asked for.
            if (image == null || image.Content == null || (width == null && height == null))
                return image;

            using (var input = new MemoryStream(image.Content))
            using (var source = Image.FromStream(input))
            {
                // Example: a 200 by 100 source with height 50 gives width round(200 * 50 / 100) =
                // 100. With width 80 instead, the height is round(100 * 80 / 200) = 40.
                int w = width ?? (int)Math.Round(source.Width * (double)height.Value / source.Height);
                int h = height ?? (int)Math.Round(source.Height * (double)width.Value / source.Width);
                // When the size already matches, the original object is returned and nothing is
                // re-encoded.
                if (w == source.Width && h == source.Height)
                    return image;

                // Math.Max keeps each side at least 1 pixel when a requested or rounded size is 0
                // or below.
                using (var target = new Bitmap(Math.Max(w, 1), Math.Max(h, 1)))
                using (var output = new MemoryStream())
                {
                    using (Graphics graphics = Graphics.FromImage(target))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(source, 0, 0, target.Width, target.Height);
                    }

                    // JPEG and GIF keep their format; any other source format is saved as PNG. The
                    // content type follows the saved format, not the stored ContentType.
                    ImageFormat format = source.RawFormat.Equals(ImageFormat.Jpeg) ? ImageFormat.Jpeg
                        : source.RawFormat.Equals(ImageFormat.Gif) ? ImageFormat.Gif : ImageFormat.Png;
                    target.Save(output, format);
                    byte[] content = output.ToArray();
                    string contentType = format.Equals(ImageFormat.Jpeg) ? "image/jpeg"
                        : format.Equals(ImageFormat.Gif) ? "image/gif" : "image/png";
                    // The copy keeps the stored id, name and UpdatedAt, and carries the new bytes
                    // with their real length.
                    return new ObsImage(image.Id, image.Name, contentType, content.Length, content, image.UpdatedAt);
                }
            }
        }

        #endregion

        #region Preferences of the current user

        public void SetUserCulture(string culture)
        {
            // The current user is looked up twice: once for the store and once for the
            // notification.
            this.Provider.SetUserCulture(CurrentUserId, culture);
            NotifyChanged(ObsChangeAction.UserUpdated, CurrentUserId);
        }

        public void SetUserProfileSettings(string key, string value)
        {
            int userId = CurrentUserId;
            this.Provider.SetUserProfileSettings(userId, key, value);
            // The notification carries the user and the key, but not the new value.
            Notify(new UserProfileSettingChangeNotificationMessage(UserProfileSettingsChangeAction.UserProfileSettingsUpdated, userId, key));
        }

        public string GetUserProfileSettings(string key)
        {
            return this.Provider.GetUserProfileSettings(CurrentUserId, key);
        }

        public void RemoveUserProfileSettings(string key)
        {
            int userId = CurrentUserId;
            this.Provider.RemoveUserProfileSettings(userId, key);
            // A removal is announced with the same user and key as an update, under the Removed
            // action.
            Notify(new UserProfileSettingChangeNotificationMessage(UserProfileSettingsChangeAction.UserProfileSettingsRemoved, userId, key));
        }

        int CurrentUserId
        {
            // Every current-user preference member goes through this property and never takes a
            // user id from its caller.
            get { return this.Engine.GetCurrentUserWithCheck().UserId; }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A licensed count the store found exceeded is reported as a licence exception whose
        /// message names the status; any other failure as an invalid operation.
        /// </summary>
        static void CheckStatus(MemberUpdateStatus status)
        {
            switch (status)
            {
                case MemberUpdateStatus.Success:
                    return;
                case MemberUpdateStatus.LicensedUserNumberExceeded:
                case MemberUpdateStatus.LicensedDeveloperNumberExceeded:
                    // The status name becomes the exception message. Example:
                    // "LicensedUserNumberExceeded". Any other non-success status falls to the
                    // default case below.
                    throw new LicenseException(typeof(User), null, status.ToString());
                default:
                    throw new InvalidOperationException("The organization store did not update the user.");
            }
        }

        T Attach<T>(T member) where T : Member
        {
            if (member != null)
                member.AttachContext(new ObsContext(this.Engine));
            return member;
        }

        IEnumerable<T> AttachAll<T>(IEnumerable<T> members) where T : Member
        {
            // A null result from the store becomes an empty list, so callers never have to test
            // for null.
            if (members == null)
                return new List<T>();

            // Copying into a list runs the store query once. The contexts are then set on the same
            // objects that the caller enumerates.
            var list = members.ToList();
            var context = new ObsContext(this.Engine);
            foreach (T member in list)
            {
                // Null entries stay in the list, without a context.
                if (member != null)
                    member.AttachContext(context);
            }
            return list;
        }

        void NotifyChanged(ObsChangeAction action, int memberId)
        {
            Notify(new ObsChangeNotificationMessage(action, memberId));
        }

        void NotifyRoleChanged(OrganizationRoleChangeAction action, int roleId, string roleName)
        {
            Notify(new OrganizationRoleChangeNotificationMessage(action, roleId, roleName));
        }

        /// <summary>
        /// The notification service is optional: without one the change is made and nobody is
        /// told.
        /// </summary>
        void Notify(NotificationMessage message)
        {
            // GetService rather than a checked lookup: a missing notification service yields null,
            // and the change has already been made in the store.
            INotificationService notificationService = GetService<INotificationService>();
            if (notificationService != null)
                notificationService.Notify(message);
        }

        #endregion
    }
}
