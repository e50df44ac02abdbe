using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Users
{
    /// <summary>
    /// A group's employees (the studio's employees-in-group and assign-roles pages), read through the
    /// Obs service: the users among the group's members, each with the title of the organization role
    /// the user holds (Title, empty for none), whether the user manages the group (its admins) and the
    /// title of the user's role in the group (its first role assignment with a role). The settings'
    /// first name, last name, e-mail, title and role in the group keep the rows that contain theirs,
    /// GroupManager the rows with that flag, MembersAssignedRole the users with a role in the group.
    /// Each row holds Id, DisplayName, FirstName, LastName, EmailAddress, Title, GroupManager and
    /// RoleInGroup; ordered by DisplayName unless the settings say otherwise. A host lists it under
    /// sequence.engine/services.
    /// </summary>
    public class MembersOfGroupViewService : WorkflowEngineService, IMembersOfGroupViewService
    {
        public ViewSettings CreateViewSettings()
        {
            return new MembersOfGroupViewSettings();
        }

        public ObjectDataReader GetView(ViewSettings settings)
        {
            var members = settings as MembersOfGroupViewSettings ?? new MembersOfGroupViewSettings();
            var obs = Engine.GetServiceWithCheck<IObsService>();

            var roleTitles = obs.GetOrganizationRoles().ToDictionary(r => r.RoleId, r => r.RoleTitle);
            var managers = new HashSet<int>(obs.GetAdminsInGroup(members.GroupId).Select(u => u.UserId));
            var assignments = obs.GetRoleAssignmentsForGroup(members.GroupId).Where(a => a.TitleId != 0).ToList();

            var rows = new List<Dictionary<string, object>>();
            foreach (User user in obs.GetMembers(members.GroupId).OfType<User>())
            {
                RoleAssignment role = assignments.FirstOrDefault(a => a.UserId == user.UserId);
                if (members.MembersAssignedRole && role == null)
                    continue;

                string title;
                if (!roleTitles.TryGetValue(user.Title, out title))
                    title = string.Empty;

                var row = new Dictionary<string, object>
                {
                    { "Id", user.UserId },
                    { "DisplayName", user.DisplayName ?? string.Empty },
                    { "FirstName", user.FirstName ?? string.Empty },
                    { "LastName", user.LastName ?? string.Empty },
                    { "EmailAddress", user.Email ?? string.Empty },
                    { "Title", title ?? string.Empty },
                    { "GroupManager", managers.Contains(user.UserId) },
                    { "RoleInGroup", role != null ? role.Title ?? string.Empty : string.Empty }
                };

                if (!ViewRows.Contains((string)row["FirstName"], members.FirstName)
                    || !ViewRows.Contains((string)row["LastName"], members.LastName)
                    || !ViewRows.Contains((string)row["EmailAddress"], members.Email)
                    || !ViewRows.Contains((string)row["Title"], members.Title)
                    || !ViewRows.Contains((string)row["RoleInGroup"], members.GroupTitle)
                    || (members.GroupManager.HasValue && members.GroupManager.Value != (bool)row["GroupManager"]))
                    continue;

                rows.Add(row);
            }

            return ViewRows.Page(rows, settings, "DisplayName", ListSortDirection.Ascending);
        }
    }
}
