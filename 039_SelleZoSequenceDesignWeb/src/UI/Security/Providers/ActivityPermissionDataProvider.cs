/*
 * Passes each permission operation for a single activity to an authorization service taken from
 * the shared service provider, so activity permissions can be handled through the same
 * PermissionDataProvider contract as workflow permissions. Each call asks the provider for the
 * service again instead of keeping it. Listing, adding, updating and bulk deletes use
 * IAuthorizationService. Fetching or deleting one permission by its own Id uses
 * IAuthorizationService2.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Security.Providers
{
    class ActivityPermissionDataProvider : PermissionDataProvider
    {
        public ActivityPermissionDataProvider(IServiceProviderEx serviceProvider)
            : base(serviceProvider)
        {

        }

        /// <summary>
        /// The Guid is the activity's Id, and the list is whatever the service returns for that
        /// activity.
        /// </summary>
        public override IList<Permission> GetWorkflowElementPermissions(Guid workflowelementId)
        {
            return ServiceProvider.GetService<IAuthorizationService>().GetActivityPermissions(workflowelementId);
        }

        public override void AddWorkflowElementPermission(Permission permission)
        {
            ServiceProvider.GetService<IAuthorizationService>().AddActivityPermission(permission);
        }

        public override void UpdateWorkflowElementPermission(Permission permission)
        {
            ServiceProvider.GetService<IAuthorizationService>().UpdateActivityPermission(permission);
        }

        public override void DeleteWorkflowElementPermission(Permission permission)
        {
            ServiceProvider.GetService<IAuthorizationService>().DeleteActivityPermission(permission);
        }

        /// <summary>
        /// Deletes by the activity's Id in one service call. The DeleteWorkflowElementPermission
        /// overload that takes a Guid deletes one permission by that permission's own Id instead.
        /// </summary>
        public override void DeleteWorkflowElementPermissions(Guid workflowelementId)
        {
            ServiceProvider.GetService<IAuthorizationService>().DeleteActivityPermissions(workflowelementId);
        }

        public override Permission GetWorklfowElementPermission(Guid permissionId)
        {
            return ServiceProvider.GetService<IAuthorizationService2>().GetActivityPermission(permissionId);
        }

        public override void DeleteWorkflowElementPermission(Guid permissionId)
        {
            ServiceProvider.GetService<IAuthorizationService2>().DeleteActivityPermission(permissionId);
        }

        public override void DeleteWorkflowElementPermissionsWithSubElements(ActivityCollection activityCollection, Guid workflowelementId)
        {
        }

    }
}
