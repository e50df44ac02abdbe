using System.Collections.Generic;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The role bindings of a resource, by role name.
    /// </summary>
    public sealed class RoleBindingSet
    {
        private readonly RoleCollection roles;
        private readonly IResourceSecurityStore store;

        internal RoleBindingSet(RoleCollection roles, IResourceSecurityStore store)
        {
            this.roles = roles;
            this.store = store;
        }

        public RoleBinding this[string roleName]
        {
            get
            {
                var role = roles[roleName];
                if (role == null)
                    throw new KeyNotFoundException(string.Format("There is no role '{0}'.", roleName));
                return new RoleBinding(role, store);
            }
        }

        /// <summary>The binding of the role of the given internal id.</summary>
        public RoleBinding this[int roleInternalId]
        {
            get
            {
                var role = roles[roleInternalId];
                if (role == null)
                    throw new KeyNotFoundException(string.Format("There is no role {0}.", roleInternalId));
                return new RoleBinding(role, store);
            }
        }

        /// <summary>The binding of the role of the given id (the data streams designer's security roles view, 035).</summary>
        public RoleBinding this[System.Guid roleId]
        {
            get
            {
                Role role = null;
                foreach (Role r in roles)
                {
                    if (r.Id == roleId) { role = r; break; }
                }
                if (role == null)
                    throw new KeyNotFoundException(string.Format("There is no role {0}.", roleId));
                return new RoleBinding(role, store);
            }
        }

        /// <summary>
        /// Removes every role binding of the resource from its store at once, as when the resource
        /// itself is deleted.
        /// </summary>
        public void DeleteAll()
        {
            store.DeleteAllRoleAssignments();
            store.AcceptChanges();
        }
    }
}
