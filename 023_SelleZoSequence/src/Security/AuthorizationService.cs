using System;
using System.Collections.Generic;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Reads the organization-based permissions from the engine's authorization data provider, and
    /// one stored permission by its id from the provider's by-id calls.
    /// </summary>
    public class AuthorizationService : WorkflowEngineService, IAuthorizationService, IAuthorizationService2
    {
        private IAuthorizationDataProvider Provider
        {
            get { return Engine.GetDataProviderWithCheck<IAuthorizationDataProvider>(); }
        }

        private IAuthorizationDataProvider2 ProviderById
        {
            get { return Engine.GetDataProviderWithCheck<IAuthorizationDataProvider2>(); }
        }

        public Permission GetWorkflowPermission(Guid permissionId)
        {
            return ProviderById.GetWorkflowPermission(permissionId);
        }

        public Permission GetActivityPermission(Guid permissionId)
        {
            return ProviderById.GetActivityPermission(permissionId);
        }

        public TablePermission GetTablePermission(Guid permissionId)
        {
            return ProviderById.GetTablePermission(permissionId);
        }

        public void DeleteWorkflowPermission(Guid permissionId)
        {
            ProviderById.DeleteWorkflowPermission(permissionId);
        }

        public void DeleteActivityPermission(Guid permissionId)
        {
            ProviderById.DeleteActivityPermission(permissionId);
        }

        public void DeleteTablePermission(Guid permissionId)
        {
            ProviderById.DeleteTablePermission(permissionId);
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

        public void UpdateWorkflowPermission(Permission permission)
        {
            Provider.UpdateWorkflowPermission(permission);
        }

        public void DeleteWorkflowPermission(Permission permission)
        {
            Provider.DeleteWorkflowPermission(permission);
        }

        public void DeleteWorkflowPermissions(Guid workflowId)
        {
            Provider.DeleteWorkflowPermissions(workflowId);
        }

        public void UpdateActivityPermission(Permission permission)
        {
            Provider.UpdateActivityPermission(permission);
        }

        public void DeleteActivityPermission(Permission permission)
        {
            Provider.DeleteActivityPermission(permission);
        }

        public void DeleteActivityPermissions(Guid activityId)
        {
            Provider.DeleteActivityPermissions(activityId);
        }

        public IList<TablePermission> GetTablePermissions(Guid tableId)
        {
            return Provider.GetTablePermissions(tableId);
        }

        public void AddTablePermission(TablePermission permission)
        {
            Provider.AddTablePermission(permission);
        }

        public void UpdateTablePermission(TablePermission permission)
        {
            Provider.UpdateTablePermission(permission);
        }

        public void DeleteTablePermission(TablePermission permission)
        {
            Provider.DeleteTablePermission(permission);
        }

        public IList<Permission> GetGroupPermissions(int groupId)
        {
            return Provider.GetGroupPermissions(groupId);
        }
    }
}
