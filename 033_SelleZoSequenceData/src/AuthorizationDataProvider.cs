/*
 * Serves as the abstract base for storing workflow, activity and table permissions behind two
 * interfaces. Each IAuthorizationDataProvider member is an explicit implementation that forwards
 * unchanged to a public abstract method with the same signature. The IAuthorizationDataProvider2
 * members act on one permission by its Guid id and forward to internal abstract methods.
 * Initialize builds the shared DataProvider from configuration and must run before subclasses use
 * Provider. This class does no checking, caching or translation of its own.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Providers;

namespace SelleZo.Sequence.Data
{
    abstract class AuthorizationDataProvider : IAuthorizationDataProvider, IDataProvider, IAuthorizationDataProvider2
    {
        /// <summary>
        /// Stays null until Initialize assigns it; subclasses read it through Provider.
        /// </summary>
        DataProvider provider;

        protected DataProvider Provider
        {
            get { return this.provider; }
        }

        /// <summary>
        /// Public, so it can be called on the class directly as well as through IDataProvider; each
        /// call replaces the provider with one built from the given configuration.
        /// </summary>
        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        ActivityPermissionAccess IAuthorizationDataProvider.GetWorkflowPermission(Int32 userId, Guid workflowId)
        {
           return GetWorkflowPermission(userId, workflowId);
        }

        ActivityPermissionAccess IAuthorizationDataProvider.GetWorkflowInstancePermission(Int32 userId, Int64 workfkowInstanceId)
        {
           return GetWorkflowInstancePermission(userId, workfkowInstanceId);
        }

        IList<Permission> IAuthorizationDataProvider.GetWorkflowPermissions(Guid workflowId)
        {
           return GetWorkflowPermissions(workflowId);
        }

        bool IAuthorizationDataProvider.WorkflowHasPermissions(Guid workflowId)
        {
           return WorkflowHasPermissions(workflowId);
        }

        /// <summary>
        /// This and the next method both return dictionaries keyed by Guid that map to an access
        /// value for the given user.
        /// </summary>
        IDictionary<Guid, ActivityPermissionAccess> IAuthorizationDataProvider.GetWorkflowsAndPermissions(Int32 userId)
        {
            return GetWorkflowsAndPermissions(userId);
        }

        IDictionary<Guid, ActivityPermissionAccess> IAuthorizationDataProvider.GetWorkflowSpacesAndPermissions(Int32 userId)
        {
            return GetWorkflowSpacesAndPermissions(userId);
        }

        /// <summary>
        /// The four GetActivityPermission overloads differ only in parameter types. The Guid forms
        /// take an activity id plus instance ids, and the Int64 forms take an activity instance id.
        /// For example, GetActivityPermission(5, someGuid, 10L) binds to this three-argument Guid
        /// form, while GetActivityPermission(5, 10L) binds to the single-Int64 form below.
        /// </summary>
        ActivityPermissionAccess IAuthorizationDataProvider.GetActivityPermission(Int32 userId, Guid activityId, Int64 workflowInstanceId)
        {
           return GetActivityPermission(userId, activityId, workflowInstanceId);
        }

        ActivityPermissionAccess IAuthorizationDataProvider.GetActivityPermission(Int32 userId, Guid activityId, Int64 messageInstanceId, Int64 workflowInstanceId)
        {
           return GetActivityPermission(userId, activityId, messageInstanceId, workflowInstanceId);
        }

	    ActivityPermissionAccess IAuthorizationDataProvider.GetActivityPermission(Int32 userId, Int64 activityInstanceId)
	    {
		    return GetActivityPermission(userId, activityInstanceId);
	    }

	    ActivityPermissionAccess IAuthorizationDataProvider.GetActivityPermission(Int32 userId, Int64 activityInstanceId, Int64 messageInstanceId)
	    {
		    return GetActivityPermission(userId, activityInstanceId, messageInstanceId);
	    }

        IList<Permission> IAuthorizationDataProvider.GetActivityPermissions(Guid activityId)
        {
           return GetActivityPermissions(activityId);
        }

        bool IAuthorizationDataProvider.ActivityHasPermissions(Guid activityId)
        {
           return ActivityHasPermissions(activityId);
        }

        IList<Permission> IAuthorizationDataProvider.GetGroupPermissions(Int32 groupId)
        {
    	    return GetGroupPermissions(groupId);
        }

        /// <summary>
        /// Returns a dictionary keyed by Int64 rather than by Guid.
        /// </summary>
        IDictionary<Int64, ActivityPermissionAccess> IAuthorizationDataProvider.GetActivityInstancesPermissions(Int32 userId, Int64 workflowInstanceId)
        {
    	    return GetActivityInstancesPermissions(userId, workflowInstanceId);
        }

        /// <summary>
        /// The add, update and delete members from here on take whole Permission or TablePermission
        /// objects; the Guid-only deletes are reached through IAuthorizationDataProvider2.
        /// </summary>
        void IAuthorizationDataProvider.AddWorkflowPermission(Permission permission)
        {
            AddWorkflowPermission(permission);
        }

        void IAuthorizationDataProvider.UpdateWorkflowPermission(Permission permission)
        {
            UpdateWorkflowPermission(permission);
        }

        void IAuthorizationDataProvider.DeleteWorkflowPermission(Permission permission)
        {
            DeleteWorkflowPermission(permission);
        }

        void IAuthorizationDataProvider.AddActivityPermission(Permission permission)
        {
            AddActivityPermission(permission);
        }

        void IAuthorizationDataProvider.UpdateActivityPermission(Permission permission)
        {
            UpdateActivityPermission(permission);
        }

        void IAuthorizationDataProvider.DeleteActivityPermission(Permission permission)
        {
            DeleteActivityPermission(permission);
        }

        IList<TablePermission> IAuthorizationDataProvider.GetTablePermissions(Guid tableId)
        {
            return GetTablePermissions(tableId);
        }

        void IAuthorizationDataProvider.AddTablePermission(TablePermission permission)
        {
            AddTablePermission(permission);
        }

        void IAuthorizationDataProvider.UpdateTablePermission(TablePermission permission)
        {
            UpdateTablePermission(permission);
        }

        void IAuthorizationDataProvider.DeleteTablePermission(TablePermission permission)
        {
            DeleteTablePermission(permission);
        }

        /// <summary>
        /// Returns a TablePermissionAccess, not the ActivityPermissionAccess that the workflow and
        /// activity lookups return.
        /// </summary>
        TablePermissionAccess IAuthorizationDataProvider.GetTablePermission(Int32 userId, Guid tableId)
        {
            return GetTablePermission(userId, tableId);
        }

        /// <summary>
        /// Takes a workflow or activity id instead of a single permission, unlike the object-based
        /// deletes above.
        /// </summary>
        void IAuthorizationDataProvider.DeleteWorkflowPermissions(Guid workflowId)
        {
            DeleteWorkflowPermissions(workflowId);
        }

        void IAuthorizationDataProvider.DeleteActivityPermissions(Guid activityId)
        {
            DeleteActivityPermissions(activityId);
        }

        void IAuthorizationDataProvider.InheritWorkflowPermissions(Guid activityId)
        {
            InheritWorkflowPermissions(activityId);
        }

	    /// <summary>
	    /// These IAuthorizationDataProvider2 members look up or delete one permission by its Guid.
	    /// They overload the public methods of the same name, and the argument types decide which
	    /// one is called.
	    /// </summary>
	    Permission IAuthorizationDataProvider2.GetWorkflowPermission(Guid permissionId)
	    {
		    return GetWorkflowPermission(permissionId);
	    }

	    Permission IAuthorizationDataProvider2.GetActivityPermission(Guid permissionId)
	    {
		    return GetActivityPermission(permissionId);
	    }

	    TablePermission IAuthorizationDataProvider2.GetTablePermission(Guid permissionId)
	    {
		    return GetTablePermission(permissionId);
	    }

	    /// <summary>
	    /// Passing a Guid binds to the internal delete, while passing a Permission binds to the
	    /// public one.
	    /// </summary>
	    void IAuthorizationDataProvider2.DeleteWorkflowPermission(Guid permissionId)
	    {
		    DeleteWorkflowPermission(permissionId);
	    }

	    void IAuthorizationDataProvider2.DeleteActivityPermission(Guid permissionId)
	    {
		    DeleteActivityPermission(permissionId);
	    }

	    void IAuthorizationDataProvider2.DeleteTablePermission(Guid permissionId)
	    {
		    DeleteTablePermission(permissionId);
	    }

        /// <summary>
        /// Internal abstract, so only subclasses in the same assembly can implement these, and
        /// outside code reaches them only through IAuthorizationDataProvider2.
        /// </summary>
        internal abstract Permission GetWorkflowPermission(Guid permissionId);
        internal abstract Permission GetActivityPermission(Guid permissionId);
        internal abstract TablePermission GetTablePermission(Guid permissionId);
        internal abstract void DeleteWorkflowPermission(Guid permissionId);
        internal abstract void DeleteActivityPermission(Guid permissionId);
        internal abstract void DeleteTablePermission(Guid permissionId);

        /// <summary>
        /// Public abstract, so subclasses expose these on the class itself as well as through the
        /// explicit interface members above.
        /// </summary>
        public abstract ActivityPermissionAccess GetWorkflowPermission(Int32 userId, Guid workflowId);
        public abstract ActivityPermissionAccess GetWorkflowInstancePermission(Int32 userId, Int64 workfkowInstanceId);
        public abstract IList<Permission> GetWorkflowPermissions(Guid workflowId);
        public abstract bool WorkflowHasPermissions(Guid workflowId);
        public abstract IDictionary<Guid, ActivityPermissionAccess> GetWorkflowsAndPermissions(Int32 userId);
        public abstract IDictionary<Guid, ActivityPermissionAccess> GetWorkflowSpacesAndPermissions(Int32 userId);
        public abstract ActivityPermissionAccess GetActivityPermission(Int32 userId, Guid activityId, Int64 workflowInstanceId);
        public abstract ActivityPermissionAccess GetActivityPermission(Int32 userId, Guid activityId, Int64 messageInstanceId, Int64 workflowInstanceId);
        public abstract ActivityPermissionAccess GetActivityPermission(Int32 userId, Int64 activityInstanceId);
        public abstract ActivityPermissionAccess GetActivityPermission(Int32 userId, Int64 activityInstanceId, Int64 messageInstanceId);
        public abstract IList<Permission> GetActivityPermissions(Guid activityId);
        public abstract bool ActivityHasPermissions(Guid activityId);
        public abstract IList<Permission> GetGroupPermissions(Int32 groupId);
        public abstract IDictionary<Int64, ActivityPermissionAccess> GetActivityInstancesPermissions(Int32 userId, Int64 workflowInstanceId);
        public abstract void AddWorkflowPermission(Permission permission);
        public abstract void UpdateWorkflowPermission(Permission permission);
        public abstract void DeleteWorkflowPermission(Permission permission);
        public abstract void AddActivityPermission(Permission permission);
        public abstract void UpdateActivityPermission(Permission permission);
        public abstract void DeleteActivityPermission(Permission permission);
        public abstract IList<TablePermission> GetTablePermissions(Guid tableId);
        public abstract void AddTablePermission(TablePermission permission);
        public abstract void UpdateTablePermission(TablePermission permission);
        public abstract void DeleteTablePermission(TablePermission permission);
        public abstract TablePermissionAccess GetTablePermission(Int32 userId, Guid tableId);
        public abstract void DeleteWorkflowPermissions(Guid workflowId);
        public abstract void DeleteActivityPermissions(Guid activityId);
        /// <summary>
        /// Takes an activity id; the copying of permissions is left entirely to the subclass.
        /// </summary>
        public abstract void InheritWorkflowPermissions(Guid activityId);
    }
}
