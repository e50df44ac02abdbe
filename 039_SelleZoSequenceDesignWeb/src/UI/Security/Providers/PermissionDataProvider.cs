/*
 * Defines the common base for the per-element permission providers. It holds the service provider
 * given at construction and exposes it to subclasses, which carry out every operation through
 * authorization services resolved from it. The abstract members set one contract for listing,
 * fetching, adding, updating and deleting the permissions of a workflow element, so the activity
 * and workflow variants can be used interchangeably behind IPermissionDataProvider.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Security.Providers
{
    abstract class PermissionDataProvider : IPermissionDataProvider
    {
        private IServiceProviderEx serviceProvider;

        public abstract IList<Permission> GetWorkflowElementPermissions(Guid workflowelementId);
        public abstract void AddWorkflowElementPermission(Permission permission);
        public abstract void UpdateWorkflowElementPermission(Permission permission);
        public abstract void DeleteWorkflowElementPermission(Permission permission);
        public abstract void DeleteWorkflowElementPermissions(Guid workflowelementId);
        public abstract void DeleteWorkflowElementPermissionsWithSubElements(ActivityCollection activityCollection, Guid workflowelementId);
        public abstract Permission GetWorklfowElementPermission(Guid permissionId);
        public abstract void DeleteWorkflowElementPermission(Guid permissionId);

        /// <summary>
        /// The provider is stored as given. Subclasses look up their services from it on each call.
        /// </summary>
        protected PermissionDataProvider(IServiceProviderEx serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        protected IServiceProviderEx ServiceProvider
        {
            get { return serviceProvider; }
        }
    }
}
