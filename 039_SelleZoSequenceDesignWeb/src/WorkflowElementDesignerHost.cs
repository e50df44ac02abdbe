using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Provides a base implementation for workflow element designer hosts.
    /// </summary>
    /// <typeparam name="T">The workflow element type.</typeparam>
    public class WorkflowElementDesignerHost<T> : IWorkflowElementDesignerHost, IServiceProviderEx, IWorkflowElementDesignerHost<T>, IServiceContainer
        where T : WorkflowElement
    {
        private IServiceContainer serviceContainer;
        private IWorkflowEngine engine;
        private T workflowElement;
        private ICustomTypeDescriptor typeDescriptor;
        private SelleZo.Sequence.ComponentModel.Validator validator;

        /// <summary>
        /// Created only by the design framework. The engine is read before the host registers
        /// itself, because GetService falls back to the engine.
        /// </summary>
        internal WorkflowElementDesignerHost(IServiceContainer serviceContainer)
        {
            this.serviceContainer = serviceContainer;
            // At this point the engine field is still null, so this lookup relies on the container
            // alone.
            engine = GetService<IWorkflowEngine>();

            // Registered under both the non-generic and the generic interface, so consumers of
            // either get this same instance.
            AddService(typeof(IWorkflowElementDesignerHost), this);
            AddService(typeof(IWorkflowElementDesignerHost<T>), this);
        }

        /// <summary>
        /// Gets the workflow element under design.
        /// </summary>
        public T WorkflowElement
        {
            get
            {
                EnsureWorkflowElement();
                return workflowElement;
            }
        }

        /// <summary>
        /// Gets the workflow element type based on the workflow element under design by this host.
        /// </summary>
        public Type WorkflowElementType
        {
            get
            {
                // Before the element is loaded this reports typeof(T). Afterwards it reports the
                // runtime type, which can be a subclass of T.
                if (workflowElement != null)
                {
                    return workflowElement.GetType();
                }
                return typeof(T);
            }
        }

        /// <summary>
        /// Gets the custom type descriptor for the workflow element under designer.
        /// </summary>
        public ICustomTypeDescriptor TypeDescriptor
        {
            get
            {
                // Built once and cached. It is not reset when the element is cleared after
                // definition changes.
                if (this.typeDescriptor == null)
                {
                    // first try by object
                    var workflowElement = this.WorkflowElement;
                    if (workflowElement != null)
                    {
                        // Uses the provider for the instance, so descriptors registered for that
                        // instance are included and not only those for its type.
                        var typeDescriptionProvider = System.ComponentModel.TypeDescriptor.GetProvider(workflowElement);
                        // always 'get' since there is no way to 'find'
                        this.typeDescriptor = typeDescriptionProvider.GetTypeDescriptor(workflowElement);
                    }
                    else
                    {
                        var provider = System.ComponentModel.TypeDescriptor.GetProvider(this.WorkflowElementType);
                        // always 'get' since there is no way to 'find'
                        this.typeDescriptor = provider.GetTypeDescriptor(this.WorkflowElementType);
                    }
                }

                return this.typeDescriptor;
            }
        }

        /// <summary>
        /// Gets the workflow element validator, associated with this host.
        /// </summary>
        public SelleZo.Sequence.ComponentModel.Validator Validator
        {
            get
            {
                // Cached once created. While no element resolves, it stays null and is tried again
                // on the next access.
                if (validator == null && this.WorkflowElement != null)
                {
                    validator = SelleZo.Sequence.ComponentModel.Validator.GetValidator(this.WorkflowElement, this);
                }
                return validator;
            }
        }

        WorkflowElement IWorkflowElementDesignerHost.WorkflowElement => this.WorkflowElement;

        /// <summary>
        /// Gets the associated designer.
        /// </summary>
        /// <returns>The designer instance.</returns>
        public WorkflowElementDesigner<T> GetDesigner()
        {
            Type result = null;
            WorkflowElementDesigner<T> designer = null;
            T workflowElement = this.WorkflowElement;

            if (workflowElement != null)
            {
                // get typename of designer type for this workflowElement         
                foreach (var attribute in System.ComponentModel.TypeDescriptor.GetAttributes(workflowElement).OfType<DesignerAttribute>())
                {
                    // Only DesignerAttributes whose base type is IWebWorkflowElementDesigner
                    // count, and if several match, the last one wins. A type name that fails to
                    // load gives null and is skipped.
                    var baseType = Type.GetType(attribute.DesignerBaseTypeName);

                    // search for designer by convention
                    if (baseType != null && baseType == typeof(IWebWorkflowElementDesigner))
                    {
                        result = Type.GetType(attribute.DesignerTypeName);
                    }
                }

                if (result != null)
                {
                    // create designer instance                
                    designer = Activator.CreateInstance(result) as WorkflowElementDesigner<T>;
                    // sets host for later use
                    if (designer != null)
                    {
                        designer.SetHost(this);
                    }
                }
            }

            return designer;
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <typeparam name="U">An object that specifies the type of service object to get.</typeparam>
        /// <returns>A service object of type <paramref name="U"/>.</returns>
        /// <remarks>
        /// First looks on host's service containter, then falls back on workflow engine.
        /// </remarks>
        public U GetService<U>()
        {
            object service = GetService(typeof(U));
            if (service != null)
            {
                return (U)service;
            }

            return default(U);
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>A service object of type <paramref name="serviceType"/>.</returns>
        public object GetService(Type serviceType)
        {
            // The container is checked first and the engine second, so services added to the host
            // take precedence over the engine's.
            object service = serviceContainer.GetService(serviceType);

            if (service == null)
            {
                service = engine.GetService(serviceType);
            }

            return service;
        }

        internal WorkflowEditContext RequestEditContext()
        {
            return RequestEditContext(this.WorkflowElement);
        }

        internal WorkflowEditContext RequestEditContext(WorkflowElement workflowElement)
        {
            var context = GetService<IWorkflowDesignService>().RequestEditContext(workflowElement);
            // Lets the host drop its cached element when the context is disposed with definition
            // changes.
            context.ContextDisposing += OnEditContextDisposing;
            return context;
        }

        private void EnsureWorkflowElement()
        {
            if (workflowElement == null)
            {
                // retrieve it if not yet
                var service = GetService<IWorkflowElementResolutionService<T>>();
                // Requires an IWorkflowElementResolutionService<T> to be registered. If it returns
                // null, every later access tries again.
                workflowElement = service.GetWorkflowElement();
            }
        }

        /// <summary>
        /// Adds http://msdn2.microsoft.com/en-us/library/system.componentmodel.design.servicecontainer.addservice.aspx">ServiceContainer.AddService</a>.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="callback"></param>
        /// <param name="promote"></param>
        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            serviceContainer.AddService(serviceType, callback, promote);
        }
        /// <summary>
        /// Adds http://msdn2.microsoft.com/en-us/library/system.componentmodel.design.servicecontainer.addservice.aspx">ServiceContainer.AddService</a>.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="callback"></param>
        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            serviceContainer.AddService(serviceType, callback);
        }
        /// <summary>
        /// Adds http://msdn2.microsoft.com/en-us/library/system.componentmodel.design.servicecontainer.addservice.aspx">ServiceContainer.AddService</a>.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="serviceInstance"></param>
        /// <param name="promote"></param>
        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            serviceContainer.AddService(serviceType, serviceInstance, promote);
        }
        /// <summary>
        /// Adds http://msdn2.microsoft.com/en-us/library/system.componentmodel.design.servicecontainer.addservice.aspx">ServiceContainer.AddService</a>.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="serviceInstance"></param>
        public void AddService(Type serviceType, object serviceInstance)
        {
            serviceContainer.AddService(serviceType, serviceInstance);
        }

        /// <summary>
        /// Removes http://msdn2.microsoft.com/en-us/library/system.componentmodel.design.servicecontainer.removeservice.aspx">ServiceContainer.RemoveService</a>.
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="promote"></param>
        public void RemoveService(Type serviceType, bool promote)
        {
            serviceContainer.RemoveService(serviceType, promote);
        }
        /// <summary>
        /// Removes http://msdn2.microsoft.com/en-us/library/system.componentmodel.design.servicecontainer.addservice.aspx">ServiceContainer.RemoveService</a>.
        /// </summary>
        /// <param name="serviceType"></param>
        public void RemoveService(Type serviceType)
        {
            serviceContainer.RemoveService(serviceType);
        }

        IWebWorkflowElementDesigner IWorkflowElementDesignerHost.GetDesigner()
        {
            return GetDesigner();
        }

        WorkflowEditContext IWorkflowElementDesignerHost.RequestEditContext()
        {
            return RequestEditContext();
        }

        private void OnEditContextDisposing(object sender, EventArgs e)
        {
            var context = (WorkflowEditContext)sender;
            // Unsubscribes so that the disposed context no longer holds a reference to this host.
            context.ContextDisposing -= OnEditContextDisposing;

            if (context.HasDefinitionChanges)
            {
                // Clearing the element forces the next WorkflowElement access to load it again
                // through the resolution service.
                this.workflowElement = null;
            }
        }
    }
}
