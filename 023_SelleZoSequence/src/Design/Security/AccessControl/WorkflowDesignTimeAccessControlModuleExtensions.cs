/*
 * Registers and looks up the access-control module that governs design-time work on workflows, and
 * defines how workflow resources map to resource ids and how rights are granted. The public
 * extension methods on the service and module all find the module, its role manager, its
 * authorization manager, its component or a space's security by the fixed ids declared here.
 * RegisterWorkflowDesignTimeModule supplies the factory that builds that module, wiring in the
 * nested resolver and policy singletons. The resolver maps workflows onto their space, so
 * design-time permissions are kept per space. The policy widens the allow mask for administrators
 * and developers.
 */
namespace SelleZo.Sequence.Design.Security.AccessControl
{
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Runtime;
    using SelleZo.Sequence.Security.AccessControl;
    using Utility;
    using System.Security.Principal;

    public static class WorkflowDesignTimeAccessControlModuleExtensions
    {
        /// <summary>
        /// The module and the component share one qualified name; they are told apart only by their
        /// separate ids below.
        /// </summary>
        internal const string WorkflowDesignTimeModuleName = "SelleZo.Sequence.WorkflowDesignTime";
        internal const string WorkflowDesignTimeComponentName = "SelleZo.Sequence.WorkflowDesignTime";
        internal static readonly Guid WorkflowDesignTimeModuleId = new Guid("279299AD-681B-4B3F-9CB7-8DA7ABD020DE");
        internal static readonly Guid WorkflowDesignTimeComponentId = new Guid("77FBB2AF-B5AD-4E1B-8AB3-AE7A8E763AC0");

        /// <summary>
        /// Looks the module up by the same id that RegisterWorkflowDesignTimeModule registers
        /// under, so registration has to come before any of these lookups.
        /// </summary>
        public static AccessControlModule GetWorkflowDesignTimeModule(this IAccessControlService service)
        {
            Guard.ArgumentNotNull("service", service);

            return service.GetModule(WorkflowDesignTimeModuleId);
        }

        public static RoleManager GetWorkflowDesignTimeRoleManager(this IAccessControlService service)
        {
            Guard.ArgumentNotNull("service", service);

            return service.GetWorkflowDesignTimeModule().GetRoleManager();
        }

        /// <summary>
        /// Indexes the module's Components by the component id that the registration factory adds
        /// below.
        /// </summary>
        public static AuthorizedComponent GetWorkflowDesignTimeComponent(this AccessControlModule module)
        {
            return module.Components[WorkflowDesignTimeComponentId];
        }

        /// <summary>
        /// Security is keyed by module id plus space. Because the resolver below maps a workflow to
        /// its space's id, one space's security covers every workflow in it.
        /// </summary>
        public static ResourceSecurity GetWorkflowDesignTimeSecurity(this IAccessControlService service, WorkflowSpace space)
        {
            Guard.ArgumentNotNull("service", service);
            Guard.ArgumentNotNull("space", space);

            return service.GetResourceSecurity(WorkflowDesignTimeModuleId, space);
        }

        public static ResourceAuthorizationManager GetWorkflowDesignTimeAuthorizationManager(this IAccessControlService service)
        {
            Guard.ArgumentNotNull("service", service);

            return service.GetWorkflowDesignTimeModule().GetResourceAuthorizationManager();
        }

        internal static void RegisterWorkflowDesignTimeModule(this IAccessControlService accessControlService)
        {
            // The factory receives the registration context and passes it to Build. The module
            // gets three authorization extensions and one component whose action set is
            // WorkflowDesignTimeAuthorizedActions, guarded by the single policy instance.
            accessControlService.RegisterModule(WorkflowDesignTimeModuleId, context =>
            {
                var builder = new AccessControlModuleBuilder
                {
                    ModuleId = WorkflowDesignTimeModuleId,
                    ModuleQualifiedName = WorkflowDesignTimeModuleName,
                    ResourceIdResolver = WorkflowResourceIdResolver.Instance,
                    Extensions =
					{
						new SelleZo.Sequence.Security.AccessControl.DefaultMessageActivityAuthorization(),
						new SelleZo.Sequence.Security.AccessControl.DefaultFormActivityAuthorization(),
                        new SelleZo.Sequence.Security.AccessControl.DelegationModeAuthorization()
					}
                };

                builder.Components.Add(new AuthorizedComponentBuilder
                {
                    ComponentId = WorkflowDesignTimeComponentId,
                    ComponentQualifiedName = WorkflowDesignTimeComponentName,
                    ActionSetType = typeof(WorkflowDesignTimeAuthorizedActions),
                    Policies =
					{
                        WorkflowAuthorizationPolicy.Instance
					}
                });

                return builder.Build(context);
            });
        }

        /// <summary>
        /// Singleton resolver with a private constructor; the shared Instance is the only object of
        /// this type.
        /// </summary>
        class WorkflowResourceIdResolver : DefaultResourceIdResolver
        {
            static readonly WorkflowResourceIdResolver instance = new WorkflowResourceIdResolver();

            WorkflowResourceIdResolver()
            { }

            internal static WorkflowResourceIdResolver Instance
            {
                get { return WorkflowResourceIdResolver.instance; }
            }

            public override ResourceId Resolve(object resource)
            {
                // Workflow is tested before WorkflowSpace; any other resource type falls through
                // to the default resolution in the base class.
                Workflow workflow = resource as Workflow;
                if (workflow != null)
                {
                    return Resolve(workflow);
                }

                WorkflowSpace space = resource as WorkflowSpace;
                if (space != null)
                {
                    return Resolve(space);
                }

                return base.Resolve(resource);
            }

            ResourceId Resolve(Workflow workflow)
            {
                // The Workflow entity does not have a unique identifier.
                // We use the workflow space id instead.
                return new ResourceId<Guid>(workflow.Space.Id);
            }

            /// <summary>
            /// A space and every workflow inside it resolve to the same ResourceId&lt;Guid&gt;. For
            /// example, a space with id S and a workflow in that space both give
            /// ResourceId&lt;Guid&gt;(S).
            /// </summary>
            ResourceId Resolve(WorkflowSpace workflowSpace)
            {
                return new ResourceId<Guid>(workflowSpace.Id);
            }
        }

        /// <summary>
        /// Singleton policy that also acts as its own builder. Administrators get all actions on
        /// persisted rights, developers get all actions on effective rights, and everyone else
        /// falls back to the default persisted rights.
        /// </summary>
        class WorkflowAuthorizationPolicy : DefaultResourceAuthorizationPolicy, IResourceAuthorizationPolicyBuilder
        {
            const string deniedMessage = "You don't have sufficient design-time permissions to execute this action.";

            WorkflowAuthorizationPolicy()
            { }

            internal static WorkflowAuthorizationPolicy Instance
            {
                get;
            } = new WorkflowAuthorizationPolicy();

            protected override void GetPersistedAccessRights(ResourceAuthorizationPolicyContext context, ref int allowMask, ref int denyMask)
            {
                // Administrator satisfies any access.
                var currentUser = WorkflowRuntime.Engine.GetCurrentUserWithCheck();
                // For an administrator the deny bits are cleared and every action bit of the
                // component is set, so no persisted deny can block them. Other users get the base
                // policy's persisted masks.
                if (currentUser.IsAdministrator)
                {
                    denyMask = 0;
                    AllowAllActions(context, ref allowMask);
                }
                else
                {
                    base.GetPersistedAccessRights(context, ref allowMask, ref denyMask);
                }
            }

            protected override void GetEffectiveAccessRights(ResourceAuthorizationPolicyContext context, ref int allowMask, ref int denyMask)
            {
                // Developer has permission to build any workflow.
                var currentUser = WorkflowRuntime.Engine.GetCurrentUserWithCheck();
                // Developers have every action bit added to allowMask, while denyMask is left as
                // it came in. The base method is not called, so for any other user this override
                // leaves both masks unchanged.
                if (currentUser.IsDeveloper)
                {
                    AllowAllActions(context, ref allowMask);
                }
            }

            /// <summary>
            /// ORs each action's value into the mask, keeping bits that are already set. Example:
            /// with actions valued 1, 2 and 4 and a starting mask of 0, the result is 7.
            /// </summary>
            private static void AllowAllActions(ResourceAuthorizationPolicyContext context, ref int allowMask)
            {
                foreach (var action in context.Component.Actions)
                {
                    allowMask |= action.Value;
                }
            }

            void IResourceAuthorizationPolicyBuilder.Build(ResourceAuthorizationPolicyBuilderContext context)
            {
                // Adds itself only when no policy of this type is in the list yet, so repeated
                // builds never register it twice.
                if (!context.Policies.OfType<WorkflowAuthorizationPolicy>().Any())
                {
                    context.Policies.Add(this);
                }
            }

            /// <summary>
            /// Every denial from this policy reports the same fixed text.
            /// </summary>
            protected override string GetDeniedMessage()
            {
                return deniedMessage;
            }
        }
    }
}
