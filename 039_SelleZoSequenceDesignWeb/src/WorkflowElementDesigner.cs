using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;


namespace SelleZo.Sequence.Design.Web
{
    /// <summary>
    /// Overrde this class to support design
    /// </summary>
    public abstract class WorkflowElementDesigner<T> : IWebWorkflowElementDesigner where T : WorkflowElement
    {
        /// <summary>
        /// Set only through SetHost, which the host calls after it creates the designer. It stays
        /// null for a designer created any other way.
        /// </summary>
        private IWorkflowElementDesignerHost<T> host;

        /// <summary>
        /// The submit options a designer saves with by default (those GetSubmitChangesArguments
        /// gives), as 063's job listener activity designer uses them.
        /// </summary>
        protected static readonly WorkflowEditContextSubmitOptions DefaultSaveOptions = WorkflowEditContextSubmitOptions.DefinitionOnly;

        /// <summary>
        /// Initializes a new instance of <see cref="WorkflowElementDesigner{T}"/>.
        /// </summary>
        public WorkflowElementDesigner()
        {
        }

        /// <summary>
        /// Gets the operating design host for the designer.
        /// </summary>
        /// <value>The operating design host.</value>
        /// <remarks>
        /// The host gives access to designer features.
        /// </remarks>
        public IWorkflowElementDesignerHost<T> Host => host;

        /// <summary>
        /// Gets the workflow element under design.
        /// </summary>
        public T WorkflowElement
        {
            get
            {
                // Before a host is set, this returns null instead of throwing.
                if (host == null)
                {
                    return default(T);
                }
                return host.WorkflowElement;
            }
        }

        internal void SetHost(IWorkflowElementDesignerHost<T> host)
        {
            this.host = host;
        }

        #region IWebWorkflowElementDesigner

        WorkflowElement IWebWorkflowElementDesigner.WorkflowElement => this.WorkflowElement;

        /// <summary>
        /// When implemented in a derived class creates the user interface object representing the Wizard UI for the designer.
        /// </summary>
        /// <returns>
        /// The wizard UI item or <c>null</c>.
        /// </returns>
        public virtual IWorkflowElementWizardView<T> GetWizardView()
        {
            return null;
        }

        /// <summary>
        /// Forwards to the typed virtual method so that overrides in derived designers also apply
        /// through the interface.
        /// </summary>
        object IWebWorkflowElementDesigner.GetWizardView()
        {
            return GetWizardView();
        }
        /// <summary>
        /// Requests edit permissions for the root workflow element.
        /// </summary>
        /// <param name="workflowElement">workflow element.</param>
        /// <returns>Edit context.</returns>
        public virtual WorkflowEditContext RequestEditContext(out T workflowElement)
        {
            // The cast assumes the host is a WorkflowElementDesignerHost<T>. Any other host
            // implementation throws InvalidCastException here.
            var context = ((WorkflowElementDesignerHost<T>)host).RequestEditContext();
            // Hands back the root element held by the edit context, so edits go to the element
            // that the context tracks.
            workflowElement = (T)context.RootWorkflowElement;

            return context;
        }
        /// <summary>
        /// Overrides the default submit method invocation to allow additional parameterization.
        /// <returns>Mehtod invocation values.</returns>
        /// </summary>
        public virtual void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            // By default the object model is refreshed when submitting changes fails. The zero
            // timeout is passed on unchanged, and its meaning is left to the submit call.
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }

        void IWebWorkflowElementDesigner.GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            GetSubmitChangesArguments(out options, out timeout);
        }

        #endregion
    }
}
