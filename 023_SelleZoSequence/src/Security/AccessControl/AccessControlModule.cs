/*
 * Gives one part of the product a single access control entry point. A module is created through
 * its internal constructor with a fixed id, name, resource id resolver and service context, and is
 * filled in afterwards by the builder. It then hands out role managers, authorization managers and
 * resource security objects that all refer back to it. Every getter builds a new object on each
 * call, so nothing is cached here.
 */
using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The access control of one part of the product (workflow runtime, design time ...): its
    /// components, roles, virtual roles and the security of its resources.
    /// </summary>
    public sealed class AccessControlModule
    {
        private readonly AuthorizedComponentCollection components = new AuthorizedComponentCollection();

        internal AccessControlModule(Guid id, string qualifiedName, DefaultResourceIdResolver resourceIdResolver, AccessControlServiceContext context)
        {
            Id = id;
            QualifiedName = qualifiedName;
            ResourceIdResolver = resourceIdResolver;
            Context = context;
            // The virtual roles collection is created with this module as its owner after the
            // other properties are set; the builder's virtual role providers fill it later.
            VirtualRoles = new RoleCollection(this);
        }

        public Guid Id { get; private set; }

        public string QualifiedName { get; private set; }

        public AccessControlServiceContext Context { get; private set; }

        public DefaultResourceIdResolver ResourceIdResolver { get; private set; }

        public AuthorizedComponentCollection Components
        {
            get { return components; }
        }

        public RoleCollection VirtualRoles { get; private set; }

        public RoleManager GetRoleManager()
        {
            // Without an argument the manager is not editable.
            return GetRoleManager(false);
        }

        public RoleManager GetRoleManager(bool editable)
        {
            return new RoleManager(this, editable);
        }

        public ResourceAuthorizationManager GetResourceAuthorizationManager()
        {
            return new ResourceAuthorizationManager(this);
        }

        public ResourceSecurity GetResourceSecurity(object resource)
        {
            // Resolves the resource to its id with this module's resolver and takes the store
            // provider from the context's services, so the context must offer an
            // IResourceSecurityStoreProvider.
            return GetResourceSecurity(ResourceIdResolver.Resolve(resource), Context.GetService<IResourceSecurityStoreProvider>());
        }

        public ResourceSecurity GetResourceSecurity(ResourceId resourceId, IResourceSecurityStoreProvider storeProvider)
        {
            return new ResourceSecurity(this, resourceId, storeProvider, false);
        }
    }
}
