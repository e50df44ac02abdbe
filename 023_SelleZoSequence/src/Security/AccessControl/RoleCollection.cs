using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The roles of a module, found by name or internal id (null when absent). Roles added here
    /// (virtual roles) get negative internal ids so they never meet stored ones.
    /// </summary>
    public sealed class RoleCollection : IEnumerable<Role>
    {
        private readonly AccessControlModule module;
        private readonly List<Role> roles = new List<Role>();
        private readonly List<Role> deleted = new List<Role>();

        internal RoleCollection(AccessControlModule module)
        {
            this.module = module;
        }

        public int Count
        {
            get { return roles.Count; }
        }

        public Role this[string name]
        {
            get { return roles.FirstOrDefault(r => r.Name == name); }
        }

        public Role this[int internalId]
        {
            get { return roles.FirstOrDefault(r => r.InternalId == internalId); }
        }

        public Role this[Guid id]
        {
            get { return roles.FirstOrDefault(r => r.Id == id); }
        }

        /// <summary>
        /// Adds a new role under a given id, as a deployment package carries it.
        /// </summary>
        public Role Add(Guid id, string name, string description)
        {
            var role = Add(name, description);
            role.Entry.Id = id;
            return role;
        }

        public Role Add(string name)
        {
            var entry = new RoleEntry { InternalId = -(roles.Count + 1), Id = Guid.NewGuid(), Name = name, IsSytem = true };
            var role = new Role(module, entry);
            roles.Add(role);
            return role;
        }

        /// <summary>
        /// A new stored role; the role manager stores it on AcceptChanges.
        /// </summary>
        public Role Add(string name, string description)
        {
            var entry = new RoleEntry { Id = Guid.NewGuid(), Name = name, Description = description };
            var role = new Role(module, entry) { IsNew = true };
            roles.Add(role);
            return role;
        }

        /// <summary>
        /// Removes the role of the given name; a stored one is deleted from the store on AcceptChanges.
        /// </summary>
        public void Delete(string name)
        {
            var role = this[name];
            if (role == null)
                throw new KeyNotFoundException(string.Format("There is no role '{0}'.", name));
            roles.Remove(role);
            if (!role.IsNew)
                deleted.Add(role);
        }

        internal IList<Role> Deleted
        {
            get { return deleted; }
        }

        internal Role Add(RoleEntry entry)
        {
            var role = new Role(module, entry);
            roles.Add(role);
            return role;
        }

        public IEnumerator<Role> GetEnumerator()
        {
            return roles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
