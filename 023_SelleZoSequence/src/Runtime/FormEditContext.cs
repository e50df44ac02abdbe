/*
 * Exposes a WorkflowEditContext as a form edit context. Form and Field cast the wrapped context's
 * root element, and every other member, disposal included, forwards straight to that wrapped
 * context.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// Class FormEditContext
    /// </summary>
    internal sealed class FormEditContext<T> : IFormEditContext<T> where T : StandaloneForm
    {
        /// <summary>
        /// The single wrapped context that every member reads or forwards to.
        /// </summary>
        private WorkflowEditContext context;

        internal FormEditContext(WorkflowEditContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// The as-cast gives null whenever the root element is not a T.
        /// </summary>
        public T Form => context.RootWorkflowElement as T;

        /// <summary>
        /// Reads the same root element as Form, and gives null when that element is not a
        /// FormField.
        /// </summary>
        public FormField Field => context.RootWorkflowElement as FormField;

        internal void OverrideFrom(WorkflowElement source)
        {
            context.OverrideFrom(source);
        }

        internal void OverrideFrom(WorkflowElement source, IDictionary<Guid, bool> ignoreElements)
        {
            context.OverrideFrom(source, ignoreElements);
        }

        internal void OverrideFrom(WorkflowElement source, IDictionary<Guid, bool> ignoreElements, ApplyChangesOptions options)
        {
            // The options argument is passed on to the workflow context as given.
            context.OverrideFrom(source, ignoreElements, options);
        }

        /// <summary>
        /// Submits the changes.
        /// </summary>
        public void SubmitChanges()
        {
            context.SubmitChanges();
        }

        public void SubmitChanges(FormEditContextSubmitOptions options)
        {
            // The option value is carried over as a number by way of a byte, so each
            // FormEditContextSubmitOptions value must equal the numeric value of the matching
            // WorkflowEditContextSubmitOptions value. For example, an option with value 2 arrives
            // as the workflow option with value 2.
            context.SubmitChanges((WorkflowEditContextSubmitOptions)(byte)options);
        }

        /// <summary>
        /// Validates the context.
        /// </summary>
        /// <exception cref="InvalidOperationException">Since workflow is read-only.</exception>
        public void Validate()
        {
            context.Validate();
        }

        void IDisposable.Dispose()
        {
            // Disposing this object disposes the wrapped workflow context, so neither one should
            // be used afterwards.
            context.Dispose();
        }
    }
}
