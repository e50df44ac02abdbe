using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Groups
{
    /// <summary>
    /// A group's employees with the organization roles each holds in it (the organization editor's
    /// roles-in-group pages), read through the Obs service: the users among the group's members whose
    /// display name contains the settings' employee name filter (URL-decoded, as the callers encode
    /// it). Each row holds fldEmployeeId, EmployeeName (the display name), Email, a column per
    /// organization role named by its title, 1 when the group's role assignments give the employee that
    /// role and 0 otherwise, and "Group Manager", 1 when the employee is one of the group's admins;
    /// ordered by EmployeeName unless the settings say otherwise. A host lists it under
    /// sequence.engine/services.
    /// </summary>
    public class EmployeesRolesInGroupViewService : WorkflowEngineService, IEmployeesRolesInGroupViewService
    {
        /// <summary>
        /// The column of the group managers, named as the pages name their group manager role.
        /// </summary>
        private const string GroupManagerColumnName = "Group Manager";

        public ViewSettings CreateViewSettings()
        {
            return new GroupViewSettings();
        }

        public ObjectDataReader GetView(ViewSettings settings)
        {
            var group = settings as GroupViewSettings ?? new GroupViewSettings();
            var obs = Engine.GetServiceWithCheck<IObsService>();
            string nameFilter = string.IsNullOrEmpty(group.EmployeeNameFilter) ? null : Uri.UnescapeDataString(group.EmployeeNameFilter);

            var roles = obs.GetOrganizationRoles().ToList();
            var managers = new HashSet<int>(obs.GetAdminsInGroup(group.GroupId).Select(u => u.UserId));
            var assignments = obs.GetRoleAssignmentsForGroup(group.GroupId).ToList();

            var rows = new List<Dictionary<string, object>>();
            foreach (User user in obs.GetMembers(group.GroupId).OfType<User>())
            {
                if (!ViewRows.Contains(user.DisplayName, nameFilter))
                    continue;

                var row = new Dictionary<string, object>
                {
                    { "fldEmployeeId", user.UserId },
                    { "EmployeeName", user.DisplayName },
                    { "Email", user.Email }
                };
                foreach (OrganizationRole role in roles)
                    row[role.RoleTitle] = assignments.Any(a => a.UserId == user.UserId && a.TitleId == role.RoleId) ? 1 : 0;
                row[GroupManagerColumnName] = managers.Contains(user.UserId) ? 1 : 0;

                rows.Add(row);
            }

            return ViewRows.Page(rows, settings, "EmployeeName", ListSortDirection.Ascending);
        }
    }
}
