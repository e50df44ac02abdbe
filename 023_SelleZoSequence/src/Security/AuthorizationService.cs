using System;
using System.Collections.Generic;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Reads the organization-based permissions from the engine's authorization data provider.
    /// </summary>
    public class AuthorizationService : WorkflowEngineService, IAuthorizationService
    {
        private IAuthorizationDataProvider Provider
        {
            get { return Engine.GetDataProviderWithCheck<IAuthorizationDataProvider>(); }
        }

        public ActivityPermissionAccess GetWorkflowPermission(int userId, Guid workflowId)
        {
            return Provider.GetWorkflowPermission(userId, workflowId);
        }

        public ActivityPermissionAccess GetWorkflowInstancePermission(int userId, long workflowInstanceId)
        {
            return Provider.GetWorkflowInstancePermission(userId, workflowInstanceId);
        }

        public ActivityPermissionAccess GetActivityPermission(int userId, long activityInstanceId)
        {
            return Provider.GetActivityPermission(userId, activityInstanceId);
        }

        public IDictionary<long, ActivityPermissionAccess> GetActivityInstancesPermissions(int userId, long workflowInstanceId)
        {
            return Provider.GetActivityInstancesPermissions(userId, workflowInstanceId);
        }

        public TablePermissionAccess GetTablePermission(int userId, Guid tableId)
        {
            return Provider.GetTablePermission(userId, tableId);
        }

        public IList<Permission> GetWorkflowPermissions(Guid workflowId)
        {
            return Provider.GetWorkflowPermissions(workflowId);
        }

        public IList<Permission> GetActivityPermissions(Guid activityId)
        {
            return Provider.GetActivityPermissions(activityId);
        }

        public void AddWorkflowPermission(Permission permission)
        {
            Provider.AddWorkflowPermission(permission);
        }

        public void AddActivityPermission(Permission permission)
        {
            Provider.AddActivityPermission(permission);
        }
    }
}
