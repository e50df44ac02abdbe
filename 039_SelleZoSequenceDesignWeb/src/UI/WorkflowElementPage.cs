using System;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI
{
    /// <summary>
    /// Base page for for workflow element derived pages. 
    /// </summary>
    /// <typeparam name="T">WorkflowElement derived type.</typeparam>
    public abstract class WorkflowElementPage<T>
        : SequencePage, IWorkflowElementResolutionService<T>
        where T : WorkflowElement
    {
        /// <summary>
        /// Created lazily by Host; one per page instance.
        /// </summary>
        private WorkflowElementDesignerHost<T> host;

        /// <summary>
        /// Gets a <see cref="WorkflowElement"/> from the current engine instance.
        /// </summary>
        /// <param name="service">The <see cref="IWorkflowDesignService"/> from the current engine instance.</param>
        protected abstract T GetWorkflowElement(IWorkflowDesignService service);

        /// <summary>
        /// Gets the workflow element host associed with the current instance.
        /// </summary>
        internal WorkflowElementDesignerHost<T> Host
        {
            get
            {
                // The page registers itself as the element resolution service before OnHostCreated
                // runs, so overrides can already resolve the element through the host.
                if (host == null)
                {
                    host = new WorkflowElementDesignerHost<T>(ServiceContainer);
                    host.AddService(typeof(IWorkflowElementResolutionService<T>), this);
                    OnHostCreated();
                }
                return host;
            }
        }

        /// <summary>
        /// The default requires only View; derived pages can return more actions to demand editing
        /// rights.
        /// </summary>
        protected virtual AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                return new AuthorizedActionQualifiedName[] {
                    WorkflowDesignTimeAuthorizedActions.View
                };
            }
        }

        /// <summary>
        /// Gets WorkflowElement from the current engine instance.
        /// </summary>
        /// <returns>The WorkflowElement from the current engine instance.</returns>
        public T GetWorkflowElement()
        {
            // GetServiceWithCheck is used so that a missing design service is reported by that
            // call rather than passed on as null.
            IWorkflowDesignService service = Engine.GetServiceWithCheck<IWorkflowDesignService>();
            return GetWorkflowElement(service);
        }

        /// <summary>
        /// Executes user code after creating WorkflowElementDesignerHost instance
        /// </summary>
        internal virtual void OnHostCreated() { }

        #region Overrides

        protected override bool IsAccessAllowed()
        {
            // The element is loaded before the login check, so GetWorkflowElement runs even for
            // anonymous requests.
            var element = GetWorkflowElement();
            return IsLoggedIn() && HasDesignTimePermissions(element, PermissionActions);
        }

        public override object GetService(Type serviceType)
        {
            // Both the generic and the non-generic host interface resolve to the same lazily
            // created Host.
            if (serviceType == typeof(IWorkflowElementDesignerHost) || serviceType == typeof(IWorkflowElementDesignerHost<T>))
            {
                return Host;
            }
            return base.GetService(serviceType);
        }

        #endregion Overrides
    }
}
