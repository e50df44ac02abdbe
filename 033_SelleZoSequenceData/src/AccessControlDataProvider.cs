/*
 * Serves as the abstract base for access-control storage, covering roles, rules, role assignments
 * and access rights. Each IAccessControlDataProvider member is an explicit implementation that
 * forwards its arguments unchanged to a protected abstract method of the same shape, so callers
 * work through the interface while subclasses supply the storage logic. Initialize is reached only
 * through IDataProvider and builds the shared DataProvider from configuration. Subclasses read
 * that object through Provider, so Initialize has to run before any subclass method that touches
 * it. The retry error-detection policy is passed to the interface the same way, from a protected
 * abstract property.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Utility;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Data
{
    abstract class AccessControlDataProvider : IAccessControlDataProvider, IDataProvider
    {
        /// <summary>
        /// Stays null until IDataProvider.Initialize runs, and is assigned nowhere else in this
        /// class.
        /// </summary>
        DataProvider provider;

        /// <summary>
        /// Each subclass chooses its own retry error-detection policy; the explicit interface
        /// property below only returns it.
        /// </summary>
        protected abstract IRetryErrorDetectionPolicy ErrorDetection { get; }

        protected DataProvider Provider
        {
            get { return this.provider; }
        }

        /// <summary>
        /// Explicit, so Initialize can be called only through an IDataProvider reference; calling
        /// it again replaces the provider with one built from the new configuration.
        /// </summary>
        void IDataProvider.Initialize(System.Collections.Specialized.NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        IRetryErrorDetectionPolicy IAccessControlDataProvider.ErrorDetection
        {
            get
            {
                return this.ErrorDetection;
            }
        }

        /// <summary>
        /// Each storage operation below is abstract, so this class adds no checks or caching; null,
        /// missing or duplicate data is handled by the subclass.
        /// </summary>
        protected abstract IEnumerable<RoleEntry> GetRoles(Guid moduleId);

        protected abstract int AddRole(Guid moduleId, Guid id, string roleName, string roleDescription);

        protected abstract void UpdateRole(RoleEntry role);

        protected abstract void DeleteRole(int roleId);

        protected abstract RuleEntry GetRule(Guid moduleId, int roleId, Guid componentId);

        protected abstract IEnumerable<RuleEntry> GetRules(Guid moduleId, Guid componentId);

        protected abstract void UpdateRule(RuleEntry rule);

        protected abstract IEnumerable<RoleAssignmentEntry> GetRoleAssignments(Guid moduleId, ResourceId resourceId);

        /// <summary>
        /// Returns a long, while AddRole returns an int.
        /// </summary>
        protected abstract long AddRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry);

        protected abstract void DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, long id);

        protected abstract void DeleteAllRoleAssignments(Guid moduleId, ResourceId resourceId);

        /// <summary>
        /// Overloads the id-based delete above; the call binds to this version when the last
        /// argument is a RoleAssignmentEntry and to the other when it is a long.
        /// </summary>
        protected abstract long DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry);

        /// <summary>
        /// Results come back through the two out parameters as separate allow and deny masks; this
        /// class does not combine them.
        /// </summary>
        protected abstract void GetAccessRights(Guid moduleId, Guid componentId, ResourceId resourceId, int userId, out int allowMask, out int denyMask);

        int IAccessControlDataProvider.AddRole(Guid moduleId, Guid id, string roleName, string roleDescription)
        {
            return AddRole(moduleId, id, roleName, roleDescription);
        }

        long IAccessControlDataProvider.AddRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry)
        {
            return AddRoleAssignment(moduleId, resourceId, entry);
        }

        void IAccessControlDataProvider.DeleteRole(int roleId)
        {
            DeleteRole(roleId);
        }

        /// <summary>
        /// Passing an entry reaches the long-returning delete, while passing a long id reaches the
        /// void one below.
        /// </summary>
        long IAccessControlDataProvider.DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry)
        {
            return DeleteRoleAssignment(moduleId, resourceId, entry);
        }

        void IAccessControlDataProvider.DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, long id)
        {
            DeleteRoleAssignment(moduleId, resourceId, id);
        }

	    void IAccessControlDataProvider.DeleteAllRoleAssignments(Guid moduleId, ResourceId resourceId)
	    {
		    DeleteAllRoleAssignments(moduleId, resourceId);
	    }

	    IEnumerable<RoleAssignmentEntry> IAccessControlDataProvider.GetRoleAssignments(Guid moduleId, ResourceId resourceId)
        {
            return GetRoleAssignments(moduleId, resourceId);
        }

        IEnumerable<RoleEntry> IAccessControlDataProvider.GetRoles(Guid moduleId)
        {
            return GetRoles(moduleId);
        }

        RuleEntry IAccessControlDataProvider.GetRule(Guid moduleId, int roleId, Guid componentId)
        {
            return GetRule(moduleId, roleId, componentId);
        }

        IEnumerable<RuleEntry> IAccessControlDataProvider.GetRules(Guid moduleId, Guid componentId)
        {
            return GetRules(moduleId, componentId);
        }

        void IAccessControlDataProvider.UpdateRole(RoleEntry role)
        {
            UpdateRole(role);
        }

        void IAccessControlDataProvider.UpdateRule(RuleEntry rule)
        {
            UpdateRule(rule);
        }

        void IAccessControlDataProvider.GetAccessRights(Guid moduleId, Guid componentId, ResourceId resourceId, int userId, out int allowMask, out int denyMask)
        {
            GetAccessRights(moduleId, componentId, resourceId, userId, out allowMask, out denyMask);
        }
    }
}
