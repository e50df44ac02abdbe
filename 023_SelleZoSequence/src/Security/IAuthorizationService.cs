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
    }
}
