/*
 * Turns a description of a module into an AccessControlModule. Extensions first get a chance to
 * change the description. Then the module is created, its components are built in list order, and
 * each provider fills its virtual roles. The Extensions, Components and VirtualRoleProviders
 * properties expose the builder's own lists, so callers edit them in place.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Describes a module: its components, how its resources are identified, and the extensions and
    /// virtual role providers that complete it.
    /// </summary>
    public sealed class AccessControlModuleBuilder
    {
        private readonly List<IAccessControlModuleBuilderExtension> extensions = new List<IAccessControlModuleBuilderExtension>();
        private readonly List<AuthorizedComponentBuilder> components = new List<AuthorizedComponentBuilder>();
        private readonly List<IVirtualRoleProvider> virtualRoleProviders = new List<IVirtualRoleProvider>();

        public Guid ModuleId { get; set; }

        public string ModuleQualifiedName { get; set; }

        public DefaultResourceIdResolver ResourceIdResolver { get; set; }

        public IList<IAccessControlModuleBuilderExtension> Extensions
        {
            get { return extensions; }
        }

        public IList<AuthorizedComponentBuilder> Components
        {
            get { return components; }
        }

        public IList<IVirtualRoleProvider> VirtualRoleProviders
        {
            get { return virtualRoleProviders; }
        }

        public AccessControlModule Build(AccessControlServiceContext context)
        {
            // Extensions run before anything else is read, so they may change the id, name,
            // resolver or lists; looping over a copy lets an extension add or remove extensions
            // without breaking the loop.
            foreach (var extension in extensions.ToArray())
            {
                extension.OnBuild(this, context);
            }

            // Without a resolver the module gets a new DefaultResourceIdResolver.
            var module = new AccessControlModule(ModuleId, ModuleQualifiedName, ResourceIdResolver ?? new DefaultResourceIdResolver(), context);
            foreach (var component in components)
            {
                module.Components.Add(component.Build());
            }
            foreach (var provider in virtualRoleProviders)
            {
                // Providers run only after all components are added, and each adds to the same
                // collection.
                provider.Populate(module.VirtualRoles);
            }
            return module;
        }
    }
}
