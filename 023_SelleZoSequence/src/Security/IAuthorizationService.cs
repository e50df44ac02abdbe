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
    }
}
