using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// The organization-based permissions of users on workflows, instances, steps and tables.
    /// </summary>
    public interface IAuthorizationService
    {
        ActivityPermissionAccess GetWorkflowPermission(int userId, Guid workflowId);

        ActivityPermissionAccess GetWorkflowInstancePermission(int userId, long workflowInstanceId);

        ActivityPermissionAccess GetActivityPermission(int userId, long activityInstanceId);

        IDictionary<long, ActivityPermissionAccess> GetActivityInstancesPermissions(int userId, long workflowInstanceId);

        TablePermissionAccess GetTablePermission(int userId, Guid tableId);

        // The deployment managers export and import a workflow's and its activities' permissions.
        IList<Permission> GetWorkflowPermissions(Guid workflowId);

        IList<Permission> GetActivityPermissions(Guid activityId);

        void AddWorkflowPermission(Permission permission);

        void AddActivityPermission(Permission permission);

        // The designer's permission editors change and remove them, and edit the tables' permissions.
        void UpdateWorkflowPermission(Permission permission);

        void DeleteWorkflowPermission(Permission permission);

        void DeleteWorkflowPermissions(Guid workflowId);

        void UpdateActivityPermission(Permission permission);

        void DeleteActivityPermission(Permission permission);

        void DeleteActivityPermissions(Guid activityId);

        IList<TablePermission> GetTablePermissions(Guid tableId);

        void AddTablePermission(TablePermission permission);

        void UpdateTablePermission(TablePermission permission);

        void DeleteTablePermission(TablePermission permission);

        // The organization editor lists a group's workflow permissions.
        IList<Permission> GetGroupPermissions(int groupId);
    }
}
