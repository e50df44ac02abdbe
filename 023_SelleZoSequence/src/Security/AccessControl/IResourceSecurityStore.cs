using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The role assignments of one resource; changes are kept until <see cref="AcceptChanges"/>.
    /// </summary>
    public interface IResourceSecurityStore : IDisposable
    {
        Guid ModuleId { get; }

        ResourceId ResourceId { get; }

        IEnumerable<RoleAssignmentEntry> GetRoleAssignments();

        void AddRoleAssignment(RoleAssignmentEntry entry);

        void DeleteRoleAssignment(RoleAssignmentEntry entry);

        void DeleteAllRoleAssignments();

        void AcceptChanges();
    }
}
