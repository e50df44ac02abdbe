/*
 * Records Obs user and group changes as audit entries. Each public method pairs an ObsTraceActions
 * action with a message, formatted from an Rs template with the affected users or groups. It also
 * picks a severity, Information for a completed change and Error for the Failed variants, and
 * passes all three to InnerTraceData. InnerTraceData wraps them in an AuditTraceRecord stamped
 * with the current user's OriginalUserId, local time and the module name, and hands it to the base
 * TraceData. The update methods describe only fields that differ, so an update with no compared
 * field changed writes no entry.
 */
using System;
using System.Diagnostics;
using System.Text;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Diagnostics
{
    /// <summary>
    /// Used for auditing Obs service changes
    /// </summary>
    internal class ObsTrace : WorkflowEngineTrace
    {
        /// <summary>
        /// Stored as ModuleName on every record this class emits.
        /// </summary>
        private const string MODULE_NAME = "ObsService";

        internal ObsTrace(string traceSourceName)
            : base(traceSourceName)
        {

        }

        #region User

        internal void CreateUser(Obs.User user)
        {
            // The user object is inserted through string.Format, so its string form decides how
            // the user appears in the message.
            InnerTraceData(ObsTraceActions.UserAdded, string.Format(Rs.TraceObsCreateUser, user), TraceEventType.Information);
        }

        internal void CreateUserFailed(Obs.User user)
        {
            InnerTraceData(ObsTraceActions.UserAdded, string.Format(Rs.TraceObsCreateUserFailed, user), TraceEventType.Error);
        }

        internal void UpdateUser(Obs.User oldUser, Obs.User updatedUser)
        {
            ObsTraceMessageBuilder messageBuilder = new ObsTraceMessageBuilder();
            // Only fields that differ between the two objects are described. An empty result makes
            // InnerTraceData skip the entry.
            string message = messageBuilder.BuildUserUpdateMessage(oldUser, updatedUser);

            InnerTraceData(ObsTraceActions.UserModified, message, TraceEventType.Information);
        }

        internal void UpdateUserFailed(Obs.User user)
        {
            InnerTraceData(ObsTraceActions.UserModified, string.Format(Rs.TraceObsUpdateUserFailed, user), TraceEventType.Error);
        }

        internal void SetGlobalAdministrator(Obs.User user, bool isGlobalAdmin)
        {
            // No entry is written when the flag would not change, such as an administrator set to
            // true again. Otherwise the message carries the user plus the old and new flag values.
            if (user.IsAdministrator == isGlobalAdmin)
            {
                return;
            }

            InnerTraceData(ObsTraceActions.UserGlobalAdministratorModified,
                string.Format(Rs.TraceObsSetGlobalAdministrator, 
                    user, user.IsAdministrator, isGlobalAdmin), TraceEventType.Information);
        }

        internal void SetGlobalAdministratorFailed(Obs.User user)
        {
            InnerTraceData(ObsTraceActions.UserGlobalAdministratorModified, 
                string.Format(Rs.TraceObsSetGlobalAdministratorFailed, user), TraceEventType.Error);
        }

        internal void SetUserPassword(Obs.User user)
        {
            // Only the user is passed to the template, not the password.
            InnerTraceData(ObsTraceActions.UserPasswordModified,
                string.Format(Rs.TraceObsUserPasswordModified, user), TraceEventType.Information);
        }

        internal void SetUserPasswordFailed(Obs.User user)
        {
            InnerTraceData(ObsTraceActions.UserPasswordModified, 
                string.Format(Rs.TraceObsUserPasswordModifiedFailed, user), TraceEventType.Error);
        }

        /// <summary>
        /// The user is template argument 0, the old group 1 and the new group 2.
        /// </summary>
        internal void MoveUser(Obs.User user, Obs.Group oldGroup, Obs.Group newGroup)
        {
            InnerTraceData(ObsTraceActions.UserMoved, string.Format(Rs.TraceObsMoveUser, user, oldGroup, newGroup), TraceEventType.Information);
        }

        internal void MoveUserFailed(Obs.User user, Obs.Group oldGroup, Obs.Group newGroup)
        {
            InnerTraceData(ObsTraceActions.UserModified, string.Format(Rs.TraceObsMoveUserFailed, user, oldGroup, newGroup), TraceEventType.Error);
        }

        internal void AddUserToGroup(Obs.User user, Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.UserAddedToGroup, string.Format(Rs.TraceObsAddUserToGroup, user, group), TraceEventType.Information);
        }

        internal void AddUserToGroupFailed(Obs.User user, Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.UserAddedToGroup, string.Format(Rs.TraceObsAddUserToGroupFailed, user, group), TraceEventType.Error);
        }

        internal void RemoveUserFromGroup(Obs.User user, Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.UserRemovedFromGroup, string.Format(Rs.TraceObsRemoveUserFromGroup, user, group), TraceEventType.Information);
        }

        internal void RemoveUserFromGroupFailed(Obs.User user, Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.UserRemovedFromGroup, string.Format(Rs.TraceObsRemoveUserFromGroupFailed, user, group), TraceEventType.Error);
        }

        internal void DeleteUser(Obs.User user)
        {
            InnerTraceData(ObsTraceActions.UserDeleted, string.Format(Rs.TraceObsDeleteUser, user), TraceEventType.Information);
        }
        internal void DeleteUserFailed(Obs.User user)
        {
            InnerTraceData(ObsTraceActions.UserDeleted, string.Format(Rs.TraceObsDeleteUserFailed, user), TraceEventType.Error);
        }

        #endregion

        #region Group

        internal void CreateGroup(Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.GroupAdded, string.Format(Rs.TraceObsCreateGroup, group), TraceEventType.Information);
        }

        internal void CreateGroupFailed(Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.GroupAdded, string.Format(Rs.TraceObsCreateGroupFailed, group), TraceEventType.Error);
        }

        internal void UpdateGroup(Obs.Group oldGroup, Obs.Group updatedGroup)
        {
            ObsTraceMessageBuilder messageBuilder = new ObsTraceMessageBuilder();
            // Uses the same diff rule as UpdateUser, applied to group fields.
            string message = messageBuilder.BuildGroupUpdateMessage(oldGroup, updatedGroup);
            InnerTraceData(ObsTraceActions.GroupModified, message, TraceEventType.Information);
        }

        internal void UpdateGroupFailed(Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.GroupModified, string.Format(Rs.TraceObsUpdateGroupFailed, group), TraceEventType.Error);
        }

        internal void MoveGroup(Obs.Group group, Obs.Group newGroup)
        {
            InnerTraceData(ObsTraceActions.GroupMoved, string.Format(Rs.TraceObsMoveGroup, group, newGroup), TraceEventType.Information);
        }

        internal void MoveGroupFailed(Obs.Group group, Obs.Group newGroup)
        {
            InnerTraceData(ObsTraceActions.GroupMoved, string.Format(Rs.TraceObsMoveGroupFailed, group), TraceEventType.Error);
        }

        internal void DeleteGroup(Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.GroupDeleted, string.Format(Rs.TraceObsDeleteGroup, group), TraceEventType.Information);
        }

        internal void DeleteGroupFailed(Obs.Group group)
        {
            InnerTraceData(ObsTraceActions.GroupDeleted, string.Format(Rs.TraceObsDeleteGroupFailed, group), TraceEventType.Error);
        }

        #endregion

        /// <summary>
        /// Shared sink for every method here. A null or empty message ends the call with no record,
        /// which is how unchanged updates are suppressed. The severity is stored as its enum name
        /// (TraceEventType.Error becomes "Error") and is also passed to the base TraceData as the
        /// event type.
        /// </summary>
        private void InnerTraceData(string action, string message, TraceEventType severity)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // The actor is read from SecurityManager.CurrentAuthenticatedUser at trace time, so it
            // must be non-null here. DateTime.Now records local time, not UTC.
            AuditTraceRecord record = new AuditTraceRecord(SecurityManager.CurrentAuthenticatedUser.OriginalUserId,
                DateTime.Now, action, message, MODULE_NAME, severity.ToString());
            base.TraceData(severity, record);
        }

        /// <summary>
        /// Builds a readable diff of two snapshots of the same user or group. Each changed field
        /// adds one fragment from updateTemplate, in the fixed order of the checks. A heading
        /// naming the old object is inserted in front only when at least one fragment exists.
        /// </summary>
        private class ObsTraceMessageBuilder
        {
            /// <summary>
            /// Each fragment ends with " ; " and no newline, so several changes form one line.
            /// </summary>
            private readonly string updateTemplate = "Field:[{0}] Old Value:[{1}], New value:[{2}] ; ";

            internal string BuildUserUpdateMessage(Obs.User oldUser, Obs.User updatedUser)
            {
                StringBuilder sb = new StringBuilder();

                if (oldUser.FirstName != updatedUser.FirstName)
                {
                    sb.Append(string.Format(updateTemplate, "First Name", oldUser.FirstName, updatedUser.FirstName));
                }
                if (oldUser.LastName != updatedUser.LastName)
                {
                    sb.Append(string.Format(updateTemplate, "Last Name", oldUser.LastName, updatedUser.LastName));
                }
                if (oldUser.Title != updatedUser.Title)
                {
                    sb.Append(string.Format(updateTemplate, "Title", oldUser.Title, updatedUser.Title));
                }
                if (oldUser.Domain != updatedUser.Domain)
                {
                    sb.Append(string.Format(updateTemplate, "Domain", oldUser.Domain, updatedUser.Domain));
                }
                // Culture is compared with Equals rather than an operator, so the old user's
                // Culture must be non-null.
                if (!oldUser.Culture.Equals(updatedUser.Culture))
                {
                    sb.Append(string.Format(updateTemplate, "Language", oldUser.Culture, updatedUser.Culture));
                }
                // Start page is read through UserPreferences on both users, so both need
                // preferences set.
                if (oldUser.UserPreferences.StartPageId != updatedUser.UserPreferences.StartPageId)
                {
                    sb.Append(string.Format(updateTemplate, "Start Page", oldUser.UserPreferences.StartPageId, updatedUser.UserPreferences.StartPageId));
                }
                if (oldUser.UserName != updatedUser.UserName)
                {
                    sb.Append(string.Format(updateTemplate, "User Name", oldUser.UserName, updatedUser.UserName));
                }
                if (oldUser.Email != updatedUser.Email)
                {
                    sb.Append(string.Format(updateTemplate, "Email", oldUser.Email, updatedUser.Email));
                }
                if (oldUser.IsAdministrator != updatedUser.IsAdministrator)
                {
                    sb.Append(string.Format(updateTemplate, "Is Administrator", oldUser.IsAdministrator, updatedUser.IsAdministrator));
                }
                if (oldUser.CalendarId != updatedUser.CalendarId)
                {
                    sb.Append(string.Format(updateTemplate, "Calendar", oldUser.CalendarId, updatedUser.CalendarId));
                }
                if (oldUser.IsActive != updatedUser.IsActive)
                {
                    sb.Append(string.Format(updateTemplate, "Is Active", oldUser.IsActive, updatedUser.IsActive));
                }

                if (sb.Length > 0)
                {
                    // Example: if only FirstName changes from "Ann" to "Anna", the result is "User
                    // 'X' was updated. Details: Field:[First Name] Old Value:[Ann], New
                    // value:[Anna] ; ", where X is oldUser formatted as a string.
                    sb.Insert(0, string.Format("User '{0}' was updated. Details: ", oldUser));
                }

                return sb.ToString();
            }

            internal string BuildGroupUpdateMessage(Obs.Group oldGroup, Obs.Group updatedGroup)
            {
                StringBuilder sb = new StringBuilder();

                // Eight group fields are compared, in the order shown; other group properties do
                // not affect the message.
                if (oldGroup.DisplayName != updatedGroup.DisplayName)
                {
                    sb.Append(string.Format(updateTemplate, "Display Name", oldGroup.DisplayName, updatedGroup.DisplayName));
                }
                if (oldGroup.CalendarId != updatedGroup.CalendarId)
                {
                    sb.Append(string.Format(updateTemplate, "Calendar", oldGroup.CalendarId, updatedGroup.CalendarId));
                }
                if (oldGroup.Email != updatedGroup.Email)
                {
                    sb.Append(string.Format(updateTemplate, "Email", oldGroup.Email, updatedGroup.Email));
                }
                if (oldGroup.IsActiveDirectoryGroup != updatedGroup.IsActiveDirectoryGroup)
                {
                    sb.Append(string.Format(updateTemplate, "Is Active Directory Group", oldGroup.IsActiveDirectoryGroup, updatedGroup.IsActiveDirectoryGroup));
                }
                if (oldGroup.IsDepartment != updatedGroup.IsDepartment)
                {
                    sb.Append(string.Format(updateTemplate, "Is Department", oldGroup.IsDepartment, updatedGroup.IsDepartment));
                }
                if (oldGroup.IsFromActiveDirectory != updatedGroup.IsFromActiveDirectory)
                {
                    sb.Append(string.Format(updateTemplate, "From Active Directory", oldGroup.IsFromActiveDirectory, updatedGroup.IsFromActiveDirectory));
                }
                if (oldGroup.Level != updatedGroup.Level)
                {
                    sb.Append(string.Format(updateTemplate, "Level", oldGroup.Level, updatedGroup.Level));
                }
                if (oldGroup.Path != updatedGroup.Path)
                {
                    sb.Append(string.Format(updateTemplate, "Path", oldGroup.Path, updatedGroup.Path));
                }

                if (sb.Length > 0)
                {
                    // The heading formats oldGroup, the object before the change, not
                    // updatedGroup.
                    sb.Insert(0, string.Format("Group '{0}' was updated. Details: ", oldGroup));
                }

                return sb.ToString();
            }

        }
    }

}
