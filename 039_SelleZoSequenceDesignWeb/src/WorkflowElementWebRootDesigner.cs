using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Root designer base for all web design environments.
    /// </summary>
    /// <remarks>
    /// Web components use distinct editing contexts to allow better semantics, specially where components fold
    /// to separate child components while still being the same instance. 
    /// </remarks>
    public abstract class WorkflowElementWebRootDesigner<T> : WebDesigner<T>, IWebRootDesigner
        where T : WorkflowElement
    {
        /// <summary>
        /// Initializes a new instance of <see cref="WorkflowElementWebRootDesigner{T}"/>.
        /// </summary>
        protected WorkflowElementWebRootDesigner() { }

        /// <summary>
        /// Requests edit permissions for the root component.
        /// </summary>
        /// <param name="component">The root component instance.</param>
        /// <returns>Edit context.</returns>
        public virtual IComponentEditContext RequestEditContext(out T component)
        {
            // Edits the host's root component, not a T found some other way. The cast assumes the
            // root is a WorkflowElement.
            var context = Host.GetService<IWorkflowDesignService>().RequestEditContext((WorkflowElement)Host.RootComponent);
            // The component handed out is the root element as held by the edit context.
            component = (T)context.RootWorkflowElement;

            return context;
        }

        IComponentEditContext IWebRootDesigner.RequestEditContext(out object component)
        {
            T tComponent;
            // Goes through the typed virtual method so that overrides in derived designers also
            // apply through the interface.
            var context = RequestEditContext(out tComponent);
            component = tComponent;

            return context;
        }
    }
}
