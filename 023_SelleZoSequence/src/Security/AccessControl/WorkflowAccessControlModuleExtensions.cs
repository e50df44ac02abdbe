/*
 * Ties the workflow runtime into the access control service. It registers one module that holds
 * one authorized component, whose actions come from WorkflowRuntimeAuthorizedActions, and it
 * provides extension methods that find that module by its fixed id to get role managers,
 * authorization managers and resource security. Those lookups depend on
 * RegisterWorkflowRuntimeModule having registered the module under WorkflowRuntimeModuleId. Nested
 * types plug into the module: a resolver turns workflow instances and spaces into resource ids; a
 * policy grants every action on in-memory instances and denies all but viewing on deleted or
 * aborted ones; and a wrapper around the security store checks ShareInstance before role
 * assignment changes are committed.
 */
namespace SelleZo.Sequence.Security.AccessControl
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Provides <see cref="WorkflowAccessControlModuleExtensions"/> related functionality.
    /// </summary>
    public static class WorkflowAccessControlModuleExtensions
    {
        /// <summary>
        /// The key used both for registering the module and for every lookup below.
        /// </summary>
        internal static readonly Guid WorkflowRuntimeModuleId = new Guid("C1F6A78E-2004-4001-A7DD-C5E5FF315D9B");

        /// <summary>
        /// The module and the component are registered under the same qualified name string.
        /// </summary>
        internal static readonly string WorkflowRuntimeModuleName = "SelleZo.Sequence.WorkflowRuntime";

        internal static readonly Guid WorkflowRuntimeComponentId = new Guid("1277AB73-23D7-4BBE-980D-E888E0E4F73D");

        /// <summary>
        /// The policy compares a component's QualifiedName with this string to decide whether the
        /// deleted-or-aborted rule applies, and WorkflowRuntimeAuthorizedActions builds every
        /// action name with it.
        /// </summary>
        internal static readonly string WorkflowRuntimeComponentName = "SelleZo.Sequence.WorkflowRuntime";

        /// <summary>
        /// Gets the <see cref="AccessControlModule"/> related to the Workflow runtime for the specified resource.
        /// </summary>
        /// <param name="service"><see cref="AccessControlModule"/> where the module will be retrieved.</param>
        /// <returns><see cref="AccessControlModule"/></returns>
        public static AccessControlModule GetWorkflowModule(this IAccessControlService service)
        {
            Guard.ArgumentNotNull(nameof(service), service);
            return service.GetModule(WorkflowRuntimeModuleId);
        }

        /// <summary>
        /// Gets the workflow <see cref="RoleManager"/> to manages all role information.
        /// </summary>
        /// <param name="service">The <see cref="IAccessControlService"/> to get the role manager from.</param>
        /// <returns>A <see cref="RoleManager"/> instance.</returns>
        public static RoleManager GetWorkflowRoleManager(this IAccessControlService service)
        {
            // Defaults to a role manager that does not allow editing.
            return GetWorkflowRoleManager(service, false);
        }

        /// <summary>
        /// Gets the workflow <see cref="RoleManager"/> to manages all role information.
        /// </summary>
        /// <param name="service"><see cref="IAccessControlService"/> where the <see cref="RoleManager"/> will be retrieved.</param>
        /// <param name="editable">Specifies whether <see cref="RoleManager"/> instance supports editing (CRUD) of authorized actions or not.</param>
        /// <returns>A <see cref="RoleManager"/> instance.</returns>
        public static RoleManager GetWorkflowRoleManager(this IAccessControlService service, bool editable)
        {
            Guard.ArgumentNotNull(nameof(service), service);
            return GetWorkflowModule(service).GetRoleManager(editable);
        }

        /// <summary>
        /// Gets the <see cref="AuthorizedComponent"/>, related to the Workflow
        /// runtime, of the specified <see cref="AccessControlModule"/>.
        /// </summary>
        /// <param name="module"><see cref="AccessControlModule"/> where the <see cref="AuthorizedComponent"/> will be retrieved.</param>
        /// <returns><see cref="AuthorizedComponent"/></returns>
        public static AuthorizedComponent GetWorkflowRuntimeComponent(this AccessControlModule module)
        {
            // There is no null guard here, unlike the other helpers; the component is looked up by
            // its fixed id in the module's Components.
            return module.Components[WorkflowRuntimeComponentId];
        }

        /// <summary>
        /// Gets the <see cref="ResourceSecurity"/> information for the specified resource found in the specified workflow space.
        /// </summary>
        /// <param name="service">The <see cref="IAccessControlService"/> to get the resource security information from.</param>
        /// <param name="space"><see name="WorkflowSpace"/> that represents the current space instance.</param>
        /// <returns>A <see cref="ResourceSecurity"/> instance.</returns>
        public static ResourceSecurity GetWorkflowSecurity(this IAccessControlService service, WorkflowSpace space)
        {
            Guard.ArgumentNotNull(nameof(service), service);
            Guard.ArgumentNotNull(nameof(space), space);
            return service.GetResourceSecurity(WorkflowRuntimeModuleId, space);
        }

        /// <summary>
        /// Gets the <see cref="ResourceSecurity"/> information for the specified Workflow Instance.
        /// </summary>
        /// <param name="service">The <see cref="IAccessControlService"/> to get the resource security information from.</param>
        /// <param name="workflowInstance"><see name="WorkflowInstance"/> whose security information is retrieved.</param>
        /// <returns>A <see cref="ResourceSecurity"/> instance.</returns>
        public static ResourceSecurity GetWorkflowInstanceSecurity(this IAccessControlService service, WorkflowInstance workflowInstance)
        {
            Guard.ArgumentNotNull(nameof(service), service);
            Guard.ArgumentNotNull(nameof(workflowInstance), workflowInstance);
            var user = workflowInstance.Engine.GetCurrentUserWithCheck();
            // Unlike the two-part id built by the resolver, this id also carries the current
            // user's id; the third argument is passed as null.
            var resourceInstanceId = new InstanceId<Guid, long>(workflowInstance.Workflow.Space.Id, workflowInstance.Id, null, user.UserId);
            var module = GetWorkflowModule(service);
            // Wraps the module's store provider so that committing sharing changes on this
            // instance requires ShareInstance.
            var storeProvider = new SharingResourceSecurityStoreProvider(module, workflowInstance);
            // Security is read through the module with the custom store provider, not through
            // service.GetResourceSecurity as GetWorkflowSecurity does.
            return module.GetResourceSecurity(resourceInstanceId, storeProvider);
        }

        /// <summary>
        /// Gets the <see cref="ResourceAuthorizationManager"/> used to check permissions.
        /// </summary>
        /// <param name="service">The <see cref="IAccessControlService"/> to get the resource authorization manager from.</param>
        /// <returns>A <see cref="ResourceAuthorizationManager"/> instance.</returns>
        public static ResourceAuthorizationManager GetWorkflowAuthorizationManager(this IAccessControlService service)
        {
            Guard.ArgumentNotNull(nameof(service), service);
            return GetWorkflowModule(service).GetResourceAuthorizationManager();
        }

        internal static void RegisterWorkflowRuntimeModule(this IAccessControlService accessControlService)
        {
            // Only a factory delegate is registered; the module is built when the service calls
            // this lambda and passes in its context.
            accessControlService.RegisterModule(WorkflowRuntimeModuleId, context =>
            {
                // The module resolves resources through WorkflowResourceIdResolver and carries
                // three authorization extensions.
                var moduleBuilder = new AccessControlModuleBuilder
                {
                    ModuleId = WorkflowRuntimeModuleId,
                    ModuleQualifiedName = WorkflowRuntimeModuleName,
                    ResourceIdResolver = WorkflowResourceIdResolver.Instance,
                    Extensions =
                    {
                        new DefaultMessageActivityAuthorization(),
                        new DefaultFormActivityAuthorization(),
                        new DelegationModeAuthorization(),
                    }
                };

                // The module's only component. Its actions come from the attributed static
                // properties of WorkflowRuntimeAuthorizedActions, and WorkflowAuthorizationPolicy
                // is added as its policy.
                var componentBuilder = new AuthorizedComponentBuilder
                {
                    ComponentId = WorkflowRuntimeComponentId,
                    ComponentQualifiedName = WorkflowRuntimeComponentName,
                    ActionSetType = typeof(WorkflowRuntimeAuthorizedActions),
                    Policies =
                    {
                        WorkflowAuthorizationPolicy.Instance,
                    }
                };
                // The component has to be added before Build so that it becomes part of the built
                // module.
                moduleBuilder.Components.Add(componentBuilder);
                return moduleBuilder.Build(context);
            });
        }

        private sealed class WorkflowResourceIdResolver : DefaultResourceIdResolver
        {
            private static WorkflowResourceIdResolver instance = new WorkflowResourceIdResolver();

            private WorkflowResourceIdResolver()
            {
            }

            internal static WorkflowResourceIdResolver Instance => instance;

            /// <summary>
            /// Tries a workflow instance first, then a workflow space; anything else, including
            /// null, goes to the base resolver.
            /// </summary>
            public override ResourceId Resolve(object resource)
            {
                var workflowInstance = resource as WorkflowInstance;

                if (workflowInstance != null)
                {
                    return Resolve(workflowInstance);
                }

                var workflowSpace = resource as WorkflowSpace;

                if (workflowSpace != null)
                {
                    return Resolve(workflowSpace);
                }

                return base.Resolve(resource);
            }

            private ResourceId Resolve(WorkflowInstance workflowInstance)
            {
                // A two-part id made of the space id and the instance id, without the user part
                // that GetWorkflowInstanceSecurity adds.
                return new InstanceId<Guid, long>(workflowInstance.Workflow.Space.Id, workflowInstance.Id);
            }

            private ResourceId Resolve(WorkflowSpace workflowSpace)
            {
                return new ResourceId<Guid>(workflowSpace.Id);
            }
        }

        /// <summary>
        /// A single shared policy that also acts as its own builder, so it can add itself to a
        /// policy list.
        /// </summary>
        private sealed class WorkflowAuthorizationPolicy : DefaultResourceAuthorizationPolicy, IResourceAuthorizationPolicyBuilder
        {
            private static readonly WorkflowAuthorizationPolicy instance = new WorkflowAuthorizationPolicy();

            internal static WorkflowAuthorizationPolicy Instance => instance;

            /// <summary>
            /// For an instance whose metadata is kept only in memory, every action bit of the
            /// component is ORed into allowMask and the base lookup of persisted rules is skipped,
            /// while denyMask is left unchanged. For example, if the actions are ViewInstance
            /// 0x40000000 and ShareInstance 0x40000, allowMask gains 0x40040000.
            /// </summary>
            protected override void GetPersistedAccessRights(ResourceAuthorizationPolicyContext context, ref int allowMask, ref int denyMask)
            {
                if (context.Resource is WorkflowInstance workflowInstance
                    && workflowInstance.Store.MetadataPersistenceMode == WorkflowExecutionPersistenceMode.InMemory)
                {
                    foreach (var action in context.Component.Actions)
                    {
                        allowMask |= action.Value;
                    }

                    return;
                }

                // Every other resource, and any instance that is not in-memory, uses the base
                // policy's persisted rights.
                base.GetPersistedAccessRights(context, ref allowMask, ref denyMask);
            }

            protected override void GetEffectiveAccessRights(ResourceAuthorizationPolicyContext context, ref int allowMask, ref int denyMask)
            {
                // Resources that are not workflow instances get no effective-rights changes from
                // this policy.
                if (!(context.Resource is WorkflowInstance workflowInstance))
                {
                    return; // Only check for specific rules for WorkflowInstance actions
                }

                // The state is stored keyed by its own type; the null check below allows for no
                // state having been supplied.
                var state = (WorkflowInstanceAuthorizationState)context.State[typeof(WorkflowInstanceAuthorizationState)];

                if (state != null)
                {
                    // Role-based bits are ORed in first, so the deny bits added below come on top
                    // of whatever the roles granted.
                    state.GetEffectiveAccessRights(context, ref allowMask, ref denyMask);
                }

                // The status rule applies only to the component whose qualified name matches the
                // workflow runtime component.
                if (context.Component.QualifiedName == WorkflowRuntimeComponentName)
                {
                    if (workflowInstance.Status == WorkflowInstanceStatus.Deleted
                        || workflowInstance.Status == WorkflowInstanceStatus.Aborted)
                    {
                        // Only can see the instance
                        var viewInstanceName = WorkflowRuntimeAuthorizedActions.ViewInstance.Name;

                        // Every action except ViewInstance is ORed into denyMask, matched by name.
                        // With the fifteen runtime actions, the added deny bits come to
                        // 0x117F07C0, which leaves only 0x40000000 out.
                        foreach (var action in context.Component.Actions)
                        {
                            if (action.Name != viewInstanceName)
                            {
                                denyMask |= action.Value;
                            }
                        }
                    }
                }
            }

            void IResourceAuthorizationPolicyBuilder.Build(ResourceAuthorizationPolicyBuilderContext context)
            {
                // The policy is added at most once, even when Build runs on a list that already
                // holds one.
                if (context.Policies.OfType<WorkflowAuthorizationPolicy>().Any())
                {
                    return;
                }

                context.Policies.Add(this);
            }
        }

        private sealed class SharingResourceSecurityStoreProvider : IResourceSecurityStoreProvider
        {
            private readonly AccessControlModule module;
            private readonly WorkflowInstance workflowInstance;

            internal SharingResourceSecurityStoreProvider(AccessControlModule module, WorkflowInstance workflowInstance)
            {
                this.module = module;
                this.workflowInstance = workflowInstance;
            }

            /// <summary>
            /// On each call it fetches the module context's own store provider, asks it for the
            /// store, and wraps the result with the workflow instance.
            /// </summary>
            public IResourceSecurityStore GetStore(Guid moduleId, ResourceId resourceId)
            {
                var innerProvider = module.Context.GetService<IResourceSecurityStoreProvider>();
                var innerSecurityStore = innerProvider.GetStore(moduleId, resourceId);
                return new SharingResourceSecurityStore(workflowInstance, innerSecurityStore);
            }
        }

        private sealed class SharingResourceSecurityStore : IResourceSecurityStore
        {
            private readonly WorkflowInstance workflowInstance;
            private readonly IResourceSecurityStore innerResourceSecurityStore;

            public SharingResourceSecurityStore(WorkflowInstance workflowInstance, IResourceSecurityStore innerResourceSecurityStore)
            {
                this.workflowInstance = workflowInstance;
                this.innerResourceSecurityStore = innerResourceSecurityStore;
            }

            public Guid ModuleId => innerResourceSecurityStore.ModuleId;

            public ResourceId ResourceId => innerResourceSecurityStore.ResourceId;

            public void AcceptChanges()
            {
                // Only the commit is gated: add and delete calls pass straight through, and the
                // inner AcceptChanges runs only after VerifyAccess for ShareInstance returns.
                workflowInstance.AuthorizationContext.VerifyAccess(WorkflowRuntimeAuthorizedActions.ShareInstance);
                innerResourceSecurityStore.AcceptChanges();
            }

            public void AddRoleAssignment(RoleAssignmentEntry entry)
            {
                innerResourceSecurityStore.AddRoleAssignment(entry);
            }

            public void DeleteRoleAssignment(RoleAssignmentEntry entry)
            {
                innerResourceSecurityStore.DeleteRoleAssignment(entry);
            }

            public void DeleteAllRoleAssignments()
            {
                innerResourceSecurityStore.DeleteAllRoleAssignments();
            }

            public void Dispose()
            {
                // The wrapper owns the inner store for disposal, so disposing the wrapper disposes
                // the inner store too.
                innerResourceSecurityStore.Dispose();
            }

            public IEnumerable<RoleAssignmentEntry> GetRoleAssignments()
            {
                return innerResourceSecurityStore.GetRoleAssignments();
            }
        }
    }
}
