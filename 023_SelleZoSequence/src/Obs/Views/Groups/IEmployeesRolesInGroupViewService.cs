using System;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Obs.Views.Groups
{
    /// <summary>
    /// The view service that lists a group's employees with the organization roles each holds in
    /// it (one record per employee: fldEmployeeId, EmployeeName, Email and a column per role title);
    /// its settings are a <see cref="GroupViewSettings"/>. The organization editor's roles-in-group
    /// page uses it; the engine lists an implementation in its
    /// configuration.
    /// </summary>
    public interface IEmployeesRolesInGroupViewService : IViewService
    {
    }
}
