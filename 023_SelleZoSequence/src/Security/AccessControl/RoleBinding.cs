using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Who holds one role on a resource, kept in the resource's store.
    /// </summary>
    public sealed class RoleBinding
    {
        private readonly Role role;
        private readonly IResourceSecurityStore store;

        internal RoleBinding(Role role, IResourceSecurityStore store)
        {
            this.role = role;
            this.store = store;
        }

        public Role Role
        {
            get { return role; }
        }

        /// <summary>
        /// Leaves the role bound to exactly the given principals: bindings of others are deleted and
        /// the missing ones added.
        /// </summary>
        public void IntersectWith(IEnumerable<PrincipalReference> principals)
        {
            var wanted = principals.Distinct().ToList();
            var current = store.GetRoleAssignments().Where(e => e.RoleInternalId == role.InternalId).ToList();

            foreach (var entry in current)
            {
                if (!wanted.Any(p => p.Matches(entry)))
                    store.DeleteRoleAssignment(entry);
            }
            foreach (var principal in wanted)
            {
                if (!current.Any(principal.Matches))
                    store.AddRoleAssignment(principal.CreateEntry(role));
            }
        }
    }
}
