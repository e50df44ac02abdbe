/*
 * Serves as the per-request service provider and context for the web designers. A constructor that
 * takes a query string picks a root resolution service from the registered factories, plus a
 * property-based component resolver. RootComponent and Designer are resolved lazily and cached.
 * RequestEditContext pushes an edit scope, and while that scope is open its root and designer take
 * precedence. When the edit context is disposed, the scope is popped and both caches are cleared,
 * so the next read resolves them again. GetService checks the local container first, then the host
 * itself, the workflow engine and an expression parse context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Collections.Specialized;
using System.Web;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Design.Web
{
    public class ComponentDesignerHost : System.IServiceProvider, IComponentDesignerHost, IServiceContainer
    {
        private HttpContext context;
        private IServiceContainer serviceContainer;
        private IWorkflowEngine engine;
        /// <summary>
        /// The top entry holds the open edit context. Entries are popped in OnEditContextDisposing,
        /// which assumes edit contexts are disposed in the reverse order of their requests.
        /// </summary>
        private Stack<EditContextScope> editContextScopes;
        private object rootComponent;
        private IWebDesigner designer;

        /// <summary>
        /// Uses HttpContext.Current, which is null outside a request. In that case no HttpContext
        /// service is registered.
        /// </summary>
        public ComponentDesignerHost(IServiceContainer serviceContainer)
            : this(HttpContext.Current, serviceContainer)
        {
        }
        
        public ComponentDesignerHost(HttpContext context, string queryString, IServiceContainer serviceContainer)
            : this(context, serviceContainer)
        {
            // A null query string leaves both resolvers unregistered. RootComponent then stays
            // null, and ComponentQuery returns an empty string.
            if (queryString != null)
            {
                NameValueCollection query = HttpUtility.ParseQueryString(queryString);
                // Factories are tried in registration order, and the first one that accepts the
                // query wins.
                IRootComponentResolutionService rootService = RootComponentResolutionService.GetRootComponentResolutionService(this, query);
                if (rootService == null)
                {
                    throw new InvalidOperationException(String.Format("Failed to create resolution service from query '{0}'", queryString));
                }
                this.AddService(typeof(IRootComponentResolutionService), rootService);
                // If "property" is missing, the resolver gets a null path and returns the root
                // itself as the component.
                this.AddService(typeof(IComponentResolutionService), new ComponentResolutionService(query["property"]));
            }
        }

        public ComponentDesignerHost(HttpContext context, IServiceContainer serviceContainer)
        {
            this.context = context;
            // The given container becomes the parent of a new ServiceContainer. Services added
            // through this host stay local to it, while lookups still fall back to the parent.
            this.serviceContainer = new ServiceContainer(serviceContainer);
            // Goes through GetService, so if the container holds no engine, the static
            // WorkflowRuntime.Engine is cached instead.
            this.engine = this.GetService<IWorkflowEngine>();
            this.editContextScopes = new Stack<EditContextScope>();
            if (context != null)
            {
                this.AddService(typeof(HttpContext), this.context);
            }
            this.AddService(typeof(IComponentDesignerHost), this);
            // A default authorization service is registered here. It can be swapped later with
            // ReplaceService.
            this.AddService(typeof(IComponentAuthorizationService), new ComponentAuthorizationService());
        }

        /// <summary>
        /// While an edit context is open, returns the root belonging to that context. Otherwise
        /// resolves the root once and caches it, and the result is null when no root resolver is
        /// registered.
        /// </summary>
        public object RootComponent
        {
            get
            {
                if (editContextScopes.Count > 0)
                {
                    return editContextScopes.Peek().RootComponent;
                }
                EnsureRootComponent();
                return rootComponent;
            }
        }

        public string RootComponentQuery
        {
            get
            {
                // Returns an empty string when no root resolver is registered.
                IRootComponentResolutionService resolver = this.GetService<IRootComponentResolutionService>();
                if (resolver != null)
                {
                    return resolver.BaseQuery;
                }
                return String.Empty;
            }
        }

        public IWebDesigner Designer
        {
            get
            {
                if (editContextScopes.Count > 0)
                {
                    return editContextScopes.Peek().Designer;
                }
                EnsureDesigner();
                return designer;
            }
        }

        /// <summary>
        /// Joins the root query with the component query. For example, a root query "a=1" and
        /// "property=Name" give "a=1&amp;property=Name". An empty root query gives
        /// "?property=Name", and an empty component query leaves the root query unchanged.
        /// </summary>
        public string ComponentQuery
        {
            get
            {
                string rootQuery = this.RootComponentQuery;
                string componentQuery = "";
                IComponentResolutionService resolver = this.GetService<IComponentResolutionService>();
                if (resolver != null)
                {
                    componentQuery = resolver.BaseQuery;
                }

                String query = "";
                if (rootQuery != null)
                {
                    query = rootQuery;
                }

                if (componentQuery != null && componentQuery.Length > 0)
                {
                    query += (query.Length == 0 ? "?" : "&");
                    query += componentQuery;
                }
                return query;
            }
        }

        /// <summary>
        /// Returns null unless an edit context is open.
        /// </summary>
        public IComponentEditContext CurrentEditContext
        {
            get
            {
                return (editContextScopes.Count > 0) ? editContextScopes.Peek().EditContext : null;
            }
        }

        /// <summary>
        /// Opens an edit context, lets the view write into the resolved component and submits the
        /// changes. Disposing the context in the using block pops its scope. Any exception,
        /// including one raised when no root designer yields a context, is returned through the out
        /// parameter, and the method returns false.
        /// </summary>
        public bool TrySave(IComponentDesignerView view, out Exception exception)
        {
            exception = null;
            try
            {
                object component;
                IComponentEditContext context = this.RequestEditContext(out component);
                using (context)
                {
                    view.SaveTo(component);
                    context.SubmitChanges();
                    return true;
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            return false;
        }

        public IComponentEditContext RequestEditContext(out object component)
        {
            component = null;
            IComponentEditContext scopedContext = null;
            // The root designer is found from the current RootComponent. If an outer edit context
            // is open, that is the outer context's root.
            IWebRootDesigner designer = this.GetRootDesigner(RootComponent);
            if (designer != null)
            {
                object root;
                // The designer's edit context supplies its own root object. The component is
                // resolved against this root rather than the cached one, so edits apply to the
                // object the context will submit.
                scopedContext = designer.RequestEditContext(out root);
                // Subscribing here lets the scope be popped and the caches cleared when the caller
                // disposes the context.
                scopedContext.Disposing += OnEditContextDisposing;
                IComponentResolutionService resolver = this.GetService<IComponentResolutionService>();
                component = resolver.GetComponent(this, root);
                // A fresh designer is built for the edit-context component. While the scope is
                // open, Designer and RootComponent return these values.
                editContextScopes.Push(new EditContextScope(GetDesigner(component), root, scopedContext));
            }
            // Returns null when the root component has no IWebRootDesigner attribute match.
            return scopedContext;
        }

        public IComponentEditContext RequestEditContext<T>(out T component)
        {
            object untypedComponent;
            IComponentEditContext context = RequestEditContext(out untypedComponent);
            // The unchecked cast throws InvalidCastException when the resolved component is not a
            // T.
            component = (T)untypedComponent;
            return context;
        }

        public U GetService<U>()
        {
            object service = this.GetService(typeof(U));
            if (service != null)
            {
                return (U)service;
            }
            // Returns default(U) instead of throwing when nothing provides the service.
            return default(U);
        }

        public virtual object GetService(Type serviceType)
        {
            object serviceObject = this.serviceContainer.GetService(serviceType);
            if (serviceObject != null)
            {
                return serviceObject;
            }

            // The host is also registered in the container by the constructor. This check covers
            // the concrete type and any lookup that runs before that registration.
            if (serviceType == typeof(IComponentDesignerHost) || serviceType == typeof(ComponentDesignerHost))
            {
                return this;
            }

            // This branch runs only while no engine is cached. Once one is cached, a request for
            // IWorkflowEngine falls through to the engine's own GetService below.
            if (serviceType == typeof(IWorkflowEngine) && this.engine == null)
            {
                this.engine = WorkflowRuntime.Engine;
                return this.engine;
            }

            if (serviceType == typeof(ExpressionParseContext))
            {
                if (this.engine == null)
                {
                    this.engine = WorkflowRuntime.Engine;
                }
                // A new parse context is created on every call. It is bound to the current
                // RootComponent, which inside an edit scope is that scope's root.
                return ExpressionParseContext.Create(this.RootComponent, this.engine);
            }

            if (this.engine != null)
            {
                return this.engine.GetService(serviceType);
            }
            return null;
        }

        /// <summary>
        /// Only a non-null result is cached, so a failed resolution is retried on the next read.
        /// </summary>
        private void EnsureRootComponent()
        {
            if (this.rootComponent == null)
            {
                IRootComponentResolutionService resolver = this.GetService<IRootComponentResolutionService>();
                if (resolver != null)
                {
                    rootComponent = resolver.GetRootComponent(this);
                }
            }
        }

        private void EnsureDesigner()
        {
            if (this.designer == null)
            {
                IComponentResolutionService resolver = this.GetService<IComponentResolutionService>();
                object root = this.RootComponent;
                // With no edit scope open, the component is resolved against the cached root.
                object component = resolver.GetComponent(this, root);
                if (component == null)
                {
                    throw new InvalidOperationException("Failed to resolve a component from request parameters.");
                }

                //Verify Read Permissions.
                if (!this.GetService<IComponentAuthorizationService>().CheckReadAccess(root ?? component, this))
                {
                    //Not authorized redirect...
                    IUIService uiService = this.GetService<IUIService>();
                    if (uiService != null)
                    {
                        uiService.RedirectToAccessDeniedPage();
                    }
                    else
                    {
                        throw new UnauthorizedAccessException();
                    }
                }

                designer = GetDesigner(component);
            }
        }


        /// <summary>
        /// Pops the top scope and unhooks its handler. Clearing both caches makes the next
        /// RootComponent or Designer read resolve them again, so they reflect what was submitted.
        /// </summary>
        private void OnEditContextDisposing(object sender, EventArgs e)
        {
            editContextScopes.Pop().EditContext.Disposing -= OnEditContextDisposing;
            rootComponent = null;
            designer = null;
        }

        private IWebDesigner GetDesigner(object component)
        {
            return this.GetDesigner<IWebDesigner>(component);
        }

        private IWebRootDesigner GetRootDesigner(object component)
        {
            return this.GetDesigner<IWebRootDesigner>(component);
        }

        /// <summary>
        /// Scans the component's DesignerAttributes for ones whose base type resolves to exactly T.
        /// The last match wins. The chosen type is created with its parameterless constructor,
        /// given this host, and then initialised with the component, in that order, because
        /// WebDesigner.Validator reads Host. Returns default(T) for a null component or when
        /// nothing matches.
        /// </summary>
        private T GetDesigner<T>(object component)
        {
            Type baseDesignerType = typeof(T);
            Type designerType = null;
            if (component != null)
            {
                AttributeCollection attributes = TypeDescriptor.GetAttributes(component);

                foreach (DesignerAttribute attr in attributes.OfType<DesignerAttribute>())
                {
                    Type type = Type.GetType(attr.DesignerBaseTypeName);
                    if (type != null && type == baseDesignerType)
                    {
                        designerType = Type.GetType(attr.DesignerTypeName);
                    }
                }

                if (designerType != null)
                {
                    T designer = (T)Activator.CreateInstance(designerType);
                    if (designer != null)
                    {
                        IWebDesignerHostAccessor accessor = designer as IWebDesignerHostAccessor;
                        if (accessor != null)
                        {
                            accessor.SetHost(this);
                        }
                        IWebDesigner initializer = designer as IWebDesigner;
                        if (initializer != null)
                        {
                            initializer.Initialize(component);
                        }
                    }
                    return designer;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Holds the designer, root and edit context of one open edit context. These values do not
        /// change after construction.
        /// </summary>
        private class EditContextScope
        {
            private IWebDesigner designer;
            private object rootComponent;
            private IComponentEditContext editContext;

            internal EditContextScope(IWebDesigner designer, object rootComponent, IComponentEditContext editContext)
            {
                this.designer = designer;
                this.rootComponent = rootComponent;
                this.editContext = editContext;
            }

            internal IWebDesigner Designer
            {
                get { return this.designer; }
            }

            internal object RootComponent
            {
                get { return this.rootComponent; }
            }

            internal IComponentEditContext EditContext
            {
                get { return this.editContext; }
            }
        }

        #region IComponentDesignerHost Members

        /// <summary>
        /// Forwards to the public overload, which also pushes the scope.
        /// </summary>
        IComponentEditContext IComponentDesignerHost.RequestEditContext(out object component)
        {
            return RequestEditContext(out component);
        }

        #endregion

        #region IServiceContainer Members

        /// <summary>
        /// Each IServiceContainer member forwards to the local child container, so added or removed
        /// services affect this host only.
        /// </summary>
        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            serviceContainer.AddService(serviceType, callback, promote);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            serviceContainer.AddService(serviceType, callback);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            serviceContainer.AddService(serviceType, serviceInstance, promote);
        }

        public void AddService(Type serviceType, object serviceInstance)
        {
            serviceContainer.AddService(serviceType, serviceInstance);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            serviceContainer.RemoveService(serviceType, promote);
        }

        public void RemoveService(Type serviceType)
        {
            serviceContainer.RemoveService(serviceType);
        }

        #endregion
    }
}
