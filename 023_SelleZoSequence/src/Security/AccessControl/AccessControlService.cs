/*
 * Keeps a registry of module factories keyed by module id and builds each module lazily on first
 * request. A built module stays cached until its id is registered again. All reads and writes of
 * both dictionaries happen under one lock, so registration and lookup may come from several
 * threads. The service also acts as the store provider for module resource security, creating each
 * store over the engine's access control data provider.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Holds the access control modules of an engine and gives their resources' stores from the
    /// access control data provider. The workflow runtime and design-time modules are registered
    /// when the engine starts.
    /// </summary>
    public class AccessControlService : WorkflowEngineService, IAccessControlService, IResourceSecurityStoreProvider
    {
        private readonly object syncRoot = new object();
        /// <summary>
        /// Factories stay registered; modules caches what the current factory of each id built.
        /// </summary>
        private readonly Dictionary<Guid, Func<AccessControlServiceContext, AccessControlModule>> factories = new Dictionary<Guid, Func<AccessControlServiceContext, AccessControlModule>>();
        private readonly Dictionary<Guid, AccessControlModule> modules = new Dictionary<Guid, AccessControlModule>();

        protected internal override void OnStarted()
        {
            base.OnStarted();
            // Both standard modules are registered after the base start-up has run.
            this.RegisterWorkflowRuntimeModule();
            this.RegisterWorkflowDesignTimeModule();
        }

        public void RegisterModule(Guid moduleId, Func<AccessControlServiceContext, AccessControlModule> factory)
        {
            lock (syncRoot)
            {
                factories[moduleId] = factory;
                // Dropping the cached module makes the next GetModule call build it again with the
                // new factory; registering an id twice just replaces the factory.
                modules.Remove(moduleId);
            }
        }

        public AccessControlModule GetModule(Guid moduleId)
        {
            lock (syncRoot)
            {
                AccessControlModule module;
                if (!modules.TryGetValue(moduleId, out module))
                {
                    Func<AccessControlServiceContext, AccessControlModule> factory;
                    // An id with no factory throws ArgumentException instead of returning null.
                    if (!factories.TryGetValue(moduleId, out factory))
                        throw new ArgumentException(string.Format("No access control module '{0}' is registered.", moduleId), nameof(moduleId));
                    // The factory runs inside the lock, so it is called at most once per
                    // registration, and it gets a fresh context holding this service and the
                    // engine.
                    module = factory(new AccessControlServiceContext(this, Engine));
                    modules.Add(moduleId, module);
                }
                return module;
            }
        }

        public RoleManager GetRoleManager(Guid moduleId)
        {
            return GetModule(moduleId).GetRoleManager();
        }

        public RoleManager GetRoleManager(Guid moduleId, bool editable)
        {
            return GetModule(moduleId).GetRoleManager(editable);
        }

        public ResourceSecurity GetResourceSecurity(Guid moduleId, object resource)
        {
            return GetModule(moduleId).GetResourceSecurity(resource);
        }

        IResourceSecurityStore IResourceSecurityStoreProvider.GetStore(Guid moduleId, ResourceId resourceId)
        {
            // With no engine the store gets a null provider and reads as empty.
            var provider = Engine != null ? Engine.GetDataProvider<IAccessControlDataProvider>() : null;
            return new DataResourceSecurityStore(provider, moduleId, resourceId);
        }
    }
}
