namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The role assignments of one resource of a module. With <c>virtualRoles</c> the bindings name
    /// the module's virtual roles, otherwise its stored roles.
    /// </summary>
    public sealed class ResourceSecurity
    {
        private readonly IResourceSecurityStore store;

        public ResourceSecurity(AccessControlModule module, ResourceId resourceId, IResourceSecurityStoreProvider storeProvider, bool virtualRoles)
        {
            Module = module;
            ResourceId = resourceId;
            store = storeProvider.GetStore(module.Id, resourceId);
            var roles = virtualRoles ? module.VirtualRoles : module.GetRoleManager().RoleCollection;
            RoleBindings = new RoleBindingSet(roles, store);
        }

        public AccessControlModule Module { get; private set; }

        public ResourceId ResourceId { get; private set; }

        public RoleBindingSet RoleBindings { get; private set; }

        /// <summary>The resource's stored role assignments, of every role.</summary>
        public System.Collections.Generic.IEnumerable<RoleAssignment> RoleAssignments
        {
            get { return System.Linq.Enumerable.Select(store.GetRoleAssignments(), e => new RoleAssignment(e)); }
        }

        public void AcceptChanges()
        {
            store.AcceptChanges();
        }
    }
}
