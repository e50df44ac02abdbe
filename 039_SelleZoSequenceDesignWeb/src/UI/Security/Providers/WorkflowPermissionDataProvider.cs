/*
 * Passes permission operations for a whole workflow to the authorization services, in the same way
 * as the activity provider but through the workflow-level service methods. Each call resolves its
 * service from the shared provider when it runs. The one multi-step operation deletes the
 * permissions of the workflow's activities and then those of the workflow itself. Fetching or
 * deleting one permission by its own Id uses IAuthorizationService2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Security.Providers
{
    class WorkflowPermissionDataProvider : PermissionDataProvider
    {
        public WorkflowPermissionDataProvider(IServiceProviderEx serviceProvider)
            : base(serviceProvider)
        {

        }

        public override IList<Permission> GetWorkflowElementPermissions(Guid workflowelementId)
        {
            return ServiceProvider.GetService<IAuthorizationService>().GetWorkflowPermissions(workflowelementId);
        }

        public override void AddWorkflowElementPermission(Permission permission)
        {
            ServiceProvider.GetService<IAuthorizationService>().AddWorkflowPermission(permission);
        }

        public override void UpdateWorkflowElementPermission(Permission permission)
        {
            ServiceProvider.GetService<IAuthorizationService>().UpdateWorkflowPermission(permission);
        }

        public override void DeleteWorkflowElementPermission(Permission permission)
        {
            ServiceProvider.GetService<IAuthorizationService>().DeleteWorkflowPermission(permission);
        }

        public override void DeleteWorkflowElementPermissions(Guid workflowelementId)
        {
            ServiceProvider.GetService<IAuthorizationService>().DeleteWorkflowPermissions(workflowelementId);
        }

        /// <summary>
        /// Deletes from the bottom up: first each activity in the collection by its Id, then the
        /// workflow's own permissions by the workflow Id. With an empty collection, only the
        /// workflow's permissions are deleted. A null collection throws before any delete is
        /// issued.
        /// </summary>
        public override void DeleteWorkflowElementPermissionsWithSubElements(ActivityCollection activityCollection, Guid workflowelementId)
        {
            var svc = ServiceProvider.GetService<IAuthorizationService>();
            activityCollection.ToList().ForEach(a => svc.DeleteActivityPermissions(a.Id));
            svc.DeleteWorkflowPermissions(workflowelementId);
        }

        public override Permission GetWorklfowElementPermission(Guid permissionId)
        {
            return ServiceProvider.GetService<IAuthorizationService2>().GetWorkflowPermission(permissionId);
        }

        public override void DeleteWorkflowElementPermission(Guid permissionId)
        {
            ServiceProvider.GetService<IAuthorizationService2>().DeleteWorkflowPermission(permissionId);
        }
    }
}
