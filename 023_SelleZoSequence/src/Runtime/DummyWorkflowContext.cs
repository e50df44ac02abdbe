/*
 * Builds a workflow context whose service provider wraps another provider but answers every
 * request for IWorkflowDefinitionLoadService itself, with a shared load service whose members all
 * throw NotSupportedException. Any other service type is forwarded to the wrapped provider, or
 * resolves to null when there is none. The constructors differ only in what they pass on to the
 * base WorkflowContext: a system data manager, an extension manager, or the provider and data
 * manager taken from an existing context. The constructor that takes an owner element also marks
 * that element as owner and attaches this new context to it.
 */
namespace SelleZo.Sequence.Runtime
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// A dummy workflow context.
    /// </summary>
    internal class DummyWorkflowContext : WorkflowContext
    {
        /// <summary>
        /// The base context receives null for the system data manager, so a context built this way
        /// has none.
        /// </summary>
        internal DummyWorkflowContext(IServiceProviderEx provider)
            : base(new DummyWorkflowDefinitionContextServiceProvider(provider), null)
        {
        }

        internal DummyWorkflowContext(IServiceProviderEx provider, SystemDataManager dataManager)
            : base(new DummyWorkflowDefinitionContextServiceProvider(provider), dataManager)
        {
        }

        /// <summary>
        /// This is the only constructor that uses the three-argument base constructor, so it is the
        /// only way to hand an extension manager to the base; the data manager is still null.
        /// </summary>
        internal DummyWorkflowContext(IServiceProviderEx provider, WorkflowExtensionManager extensionManager)
            : base(new DummyWorkflowDefinitionContextServiceProvider(provider), null, extensionManager)
        {
        }

        /// <summary>
        /// Only the inner context's Provider and SystemDataManager are copied into the new context;
        /// this class keeps no reference to the inner context itself.
        /// </summary>
        internal DummyWorkflowContext(WorkflowContext innerContext)
               : base(new DummyWorkflowDefinitionContextServiceProvider(innerContext.Provider), innerContext.SystemDataManager)
        {
        }

        internal DummyWorkflowContext(WorkflowContext innerContext, WorkflowElement owner)
            : base(new DummyWorkflowDefinitionContextServiceProvider(innerContext.Provider), innerContext.SystemDataManager)
        {
            // This runs after the base constructor has finished, so the owner element is attached
            // to a context whose provider wrapper and data manager are already set up.
            owner.SetAsOwner();
            owner.AttachContext(this);
        }

        /// <summary>
        /// Wraps a provider so that definition loading is always served by
        /// DummyWorkflowDefinitionLoadService, whatever the wrapped provider would return.
        /// </summary>
        private class DummyWorkflowDefinitionContextServiceProvider : IServiceProviderEx
        {
            private readonly IServiceProviderEx innerProvider;

            internal DummyWorkflowDefinitionContextServiceProvider(IServiceProviderEx innerProvider)
            {
                this.innerProvider = innerProvider;
            }

            /// <summary>
            /// The load-service type is tested first, so the inner provider is never asked for
            /// IWorkflowDefinitionLoadService, even if it has one.
            /// </summary>
            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IWorkflowDefinitionLoadService))
                {
                    return DummyWorkflowDefinitionLoadService.Instance;
                }

                // A null inner provider is allowed; every other service type then resolves to
                // null.
                if (this.innerProvider != null)
                {
                    return this.innerProvider.GetService(serviceType);
                }

                return null;
            }

            /// <summary>
            /// Delegates to the non-generic overload and casts the result, so for a reference-type
            /// T a missing service comes back as null.
            /// </summary>
            public T GetService<T>()
            {
                return (T)this.GetService(typeof(T));
            }
        }

        private class DummyWorkflowDefinitionLoadService : IWorkflowDefinitionLoadService
        {
            /// <summary>
            /// One instance is created when the type is initialized, and the private constructor
            /// keeps that instance the only one.
            /// </summary>
            private static DummyWorkflowDefinitionLoadService instance = new DummyWorkflowDefinitionLoadService();

            private DummyWorkflowDefinitionLoadService()
            {
            }

            internal static DummyWorkflowDefinitionLoadService Instance => instance;

            /// <summary>
            /// Members are implemented explicitly, so they can only be called through the
            /// IWorkflowDefinitionLoadService interface.
            /// </summary>
            Workflow IWorkflowDefinitionLoadService.GetWorkflow(Guid workflowId)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }

            WorkflowSpace IWorkflowDefinitionLoadService.GetWorkflowSpace(Guid workflowSpaceId)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }

            void IWorkflowDefinitionLoadService.LoadWorkflows(WorkflowSpace workflowSpace, ICollection<Workflow> items)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }

            void IWorkflowDefinitionLoadService.LoadActivities(Workflow workflow, ICollection<Activity> items)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }

            void IWorkflowDefinitionLoadService.LoadLinks(Workflow workflow, ICollection<Link> items)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }

            void IWorkflowDefinitionLoadService.LoadForms(Workflow workflow, ICollection<Form> items)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }

            void IWorkflowDefinitionLoadService.LoadFormFields(Form form, ICollection<FormField> items)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }

            void IWorkflowDefinitionLoadService.LoadWorkflowDiagrams(Workflow workflow, ICollection<WorkflowDiagram> items)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }

            void IWorkflowDefinitionLoadService.LoadWorkflowDiagramElements(WorkflowDiagram diagram, ICollection<WorkflowDiagramElement> items)
            {
                // not used
                throw ThrowUtil.NotSupportedException();
            }
        }
    }
}
