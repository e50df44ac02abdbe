/*
 * Declares the store operations for access control: roles, a role's rule for a component, role
 * assignments on a resource, and a user's computed access masks. Most calls take a module
 * identifier as scope. Implementations also expose a retry error detection policy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Providers
{
    internal interface IAccessControlDataProvider : IDataProvider
    {
        IRetryErrorDetectionPolicy ErrorDetection { get; }

        #region Role

        IEnumerable<RoleEntry> GetRoles(Guid moduleId);

        int AddRole(Guid moduleId, Guid id, string roleName, string roleDescription);

        void UpdateRole(RoleEntry role);

        void DeleteRole(int roleId);

        #endregion

        #region Rule

        RuleEntry GetRule(Guid moduleId, int roleId, Guid componentId);

        IEnumerable<RuleEntry> GetRules(Guid moduleId, Guid componentId);

        void UpdateRule(RuleEntry rule);

        #endregion

        #region RoleAssignment

        IEnumerable<RoleAssignmentEntry> GetRoleAssignments(Guid moduleId, ResourceId resourceId);

        long AddRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry);

        void DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, long id);

        /// <summary>
        /// Deletes by entry contents instead of by id, and returns a long where the id-based
        /// overload returns nothing.
        /// </summary>
        long DeleteRoleAssignment(Guid moduleId, ResourceId resourceId, RoleAssignmentEntry entry);

        void DeleteAllRoleAssignments(Guid moduleId, ResourceId resourceId);

        #endregion

        #region AccessMask

        /// <summary>
        /// The result comes back through two out parameters, one mask of allowed bits and one of
        /// denied bits.
        /// </summary>
        void GetAccessRights(Guid moduleId, Guid componentId, ResourceId resourceId, int userId, out int allowMask, out int denyMask);

        #endregion
    }
}
