using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The stored role assignments of a resource (ResourceSecurity.RoleAssignments), each with its
    /// role; added ones are kept in the resource's store until ResourceSecurity.AcceptChanges.
    /// </summary>
    public sealed class RoleAssignmentCollection : IEnumerable<RoleAssignment>
    {
        private readonly IResourceSecurityStore store;
        private readonly RoleCollection roles;

        internal RoleAssignmentCollection(IResourceSecurityStore store, RoleCollection roles)
        {
            this.store = store;
            this.roles = roles;
        }

        /// <summary>Assigns the role to the principal on the resource.</summary>
        public void Add(Role role, PrincipalReference principal)
        {
            store.AddRoleAssignment(principal.CreateEntry(role));
        }

        /// <summary>
        /// Adds the assignment as made by the activity instance (a sharing activity's run).
        /// </summary>
        internal void Add(Role role, PrincipalReference principal, long assignedByActivityInstanceId)
        {
            var entry = principal.CreateEntry(role);
            entry.AssignedByActivityInstanceId = assignedByActivityInstanceId;
            store.AddRoleAssignment(entry);
        }

        /// <summary>
        /// Deletes the assignments the activity instance made.
        /// </summary>
        internal void DeleteAssignedBy(long activityInstanceId)
        {
            foreach (var entry in store.GetRoleAssignments().Where(e => e.AssignedByActivityInstanceId == activityInstanceId).ToList())
            {
                store.DeleteRoleAssignment(entry);
            }
        }

        public IEnumerator<RoleAssignment> GetEnumerator()
        {
            return store.GetRoleAssignments().ToList().Select(e => new RoleAssignment(e, roles[e.RoleInternalId])).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
