using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Who holds one role on a resource, kept in the resource's store: the principals the role is
    /// bound to.
    /// </summary>
    public sealed class RoleBinding : IEnumerable<PrincipalReference>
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
        /// The assignment of the given id, taken out for change: the store has no update, so the
        /// stored entry is deleted and its copy, which the caller changes, added in its place on
        /// AcceptChanges. Null when the role has no assignment of that id.
        /// </summary>
        public RoleAssignment this[long id]
        {
            get
            {
                var entry = Entries.FirstOrDefault(e => e.Id == id);
                if (entry == null)
                    return null;
                var copy = new RoleAssignmentEntry
                {
                    Id = entry.Id,
                    RoleInternalId = entry.RoleInternalId,
                    Type = entry.Type,
                    UserId = entry.UserId,
                    GroupId = entry.GroupId,
                    RoleInGroupId = entry.RoleInGroupId,
                    AssignedByActivityInstanceId = entry.AssignedByActivityInstanceId,
                    AssignedByUserId = entry.AssignedByUserId,
                };
                store.DeleteRoleAssignment(entry);
                store.AddRoleAssignment(copy);
                return new RoleAssignment(copy);
            }
        }

        private IEnumerable<RoleAssignmentEntry> Entries
        {
            get { return store.GetRoleAssignments().Where(e => e.RoleInternalId == role.InternalId); }
        }

        /// <summary>Binds the role to the principal unless it already is.</summary>
        public void Add(PrincipalReference principal)
        {
            if (!Entries.Any(principal.Matches))
                store.AddRoleAssignment(principal.CreateEntry(role));
        }

        /// <summary>Removes the role's bindings to the principal.</summary>
        public void Delete(PrincipalReference principal)
        {
            foreach (var entry in Entries.Where(principal.Matches).ToList())
                store.DeleteRoleAssignment(entry);
        }

        /// <summary>
        /// Leaves the role bound to exactly the given principals: bindings of others are deleted and
        /// the missing ones added.
        /// </summary>
        public void IntersectWith(IEnumerable<PrincipalReference> principals)
        {
            var wanted = principals.Distinct().ToList();
            var current = Entries.ToList();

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

        public IEnumerator<PrincipalReference> GetEnumerator()
        {
            return Entries.Select(PrincipalReference.FromEntry).Where(p => p != null).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
