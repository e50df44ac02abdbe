/*
 * Exposes the authorization service's table-permission operations to UI code as one-line
 * pass-throughs. Each one is keyed by a table Guid, a permission object, a user and table pair, or
 * a permission Id. The Service property resolves IAuthorizationService each time it is read.
 * Deleting by permission Id goes through IAuthorizationService2 instead.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Security.Providers
{
    class TablePermissionDataProvider
    {
        private IServiceProviderEx serviceProvider;

        protected IServiceProviderEx ServiceProvider
        {
            get { return serviceProvider; }
        }

        public TablePermissionDataProvider(IServiceProviderEx serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IAuthorizationService Service
        {
            get
            {
                return ServiceProvider.GetService<IAuthorizationService>();
            }
        }

        public IList<TablePermission> GetTablePermissions(Guid tableGuid)
        {
            return Service.GetTablePermissions(tableGuid);
        }

        public void AddTablePermission(TablePermission permission)
        {
            Service.AddTablePermission(permission);
        }

        public void UpdateTablePermission(TablePermission permission)
        {
            Service.UpdateTablePermission(permission);
        }

        public void DeleteTablePermission(TablePermission permission)
        {
            Service.DeleteTablePermission(permission);
        }

        /// <summary>
        /// Returns a single TablePermissionAccess value for the given user and table.
        /// GetTablePermissions instead returns the stored permission records.
        /// </summary>
        public TablePermissionAccess GetTablePermission(int userId, Guid tableGuid)
        {
            return Service.GetTablePermission(userId, tableGuid);
        }

        public void DeleteTablePermission(Guid permissionId)
        {
            ServiceProvider.GetService<IAuthorizationService2>().DeleteTablePermission(permissionId);
        }
    }
}
