using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The role assignments of one resource of a module. With <c>virtualRoles</c> the bindings name
    /// the module's virtual roles, otherwise its stored roles.
    /// </summary>
    public sealed class ResourceSecurity : IDisposable
    {
        private readonly IResourceSecurityStore store;
        private readonly RoleCollection roles;

        public ResourceSecurity(AccessControlModule module, ResourceId resourceId, IResourceSecurityStoreProvider storeProvider, bool virtualRoles)
        {
            Module = module;
            ResourceId = resourceId;
            store = storeProvider.GetStore(module.Id, resourceId);
            roles = virtualRoles ? module.VirtualRoles : module.GetRoleManager().RoleCollection;
            RoleBindings = new RoleBindingSet(roles, store);
        }

        public AccessControlModule Module { get; private set; }

        public ResourceId ResourceId { get; private set; }

        public RoleBindingSet RoleBindings { get; private set; }

        /// <summary>The roles the resource's bindings can name.</summary>
        public System.Collections.Generic.IEnumerable<Role> Roles
        {
            get { return roles; }
        }

        /// <summary>The resource's stored role assignments, of every role.</summary>
        public RoleAssignmentCollection RoleAssignments
        {
            get { return new RoleAssignmentCollection(store, roles); }
        }

        public void AcceptChanges()
        {
            store.AcceptChanges();
        }

        public void Dispose()
        {
            store.Dispose();
        }
    }
}
