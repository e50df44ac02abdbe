using System;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// The authorization service's calls on one stored permission, found by its id: read a workflow or
    /// activity permission, delete a workflow, activity or table permission. The designer's permission
    /// editors and data providers (002 and 039) call it; the engine lists an
    /// implementation in its configuration.
    /// </summary>
    public interface IAuthorizationService2
    {
        Permission GetWorkflowPermission(Guid permissionId);

        Permission GetActivityPermission(Guid permissionId);

        TablePermission GetTablePermission(Guid permissionId);

        void DeleteWorkflowPermission(Guid permissionId);

        void DeleteActivityPermission(Guid permissionId);

        void DeleteTablePermission(Guid permissionId);
    }
}
