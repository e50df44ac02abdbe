#region Using directives.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
#endregion

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Provides a base class that can be used to initialize <see cref="FormElement"/> related events. 
    /// </summary>
    /// <remarks>
    /// This class is a base class that supports implementation of events that are to be passed around
    /// elements. Contains information about one or more particular <see cref="FormElement"/> instances
    /// and dictionary for abstract custom state (each <see cref="FormElement"/> object can have different types
    /// of state).
    /// </remarks>
    internal class FormElementEventArgs : EventArgs
    {
        private readonly IFormElement element;
        private readonly ReadOnlyCollection<IFormElement> elements;
        private IDictionary state;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormElementEventArgs"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        internal FormElementEventArgs(IFormElement element) : this(element, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormElementEventArgs"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="state">The state.</param>
        internal FormElementEventArgs(IFormElement element, IDictionary state)
        {
            // In this form Elements is null; exactly one of Element and Elements is set.
            this.element = element;
            this.elements = null;
            this.state = state;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormElementEventArgs"/> class.
        /// </summary>
        /// <param name="elements">The elements.</param>
        internal FormElementEventArgs(IEnumerable<IFormElement> elements) : this(elements, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormElementEventArgs"/> class.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <param name="state">The state.</param>
        internal FormElementEventArgs(IEnumerable<IFormElement> elements, IDictionary state)
        {
            // A list passed in is wrapped rather than copied, so later changes to it show through
            // Elements. Any other sequence is copied, and a null sequence throws.
            if (elements is IList<IFormElement>)
            {
                this.elements = new ReadOnlyCollection<IFormElement>((IList<IFormElement>)elements);
            }
            else
            {
                this.elements = new List<IFormElement>(elements).AsReadOnly();
            }
            this.element = null;
            this.state = state;
        }

        /// <summary>
        /// Gets the Form element.
        /// </summary>
        /// <value>The element.</value>
        internal IFormElement Element
        {
            get { return this.element; }
        }

        /// <summary>
        /// Gets the Form element collection.
        /// </summary>
        /// <value>The element collection.</value>
        internal ReadOnlyCollection<IFormElement> Elements
        {
            get { return this.elements; }
        }

        /// <summary>
        /// Gets state dictionary.
        /// </summary>
        /// <value>Dictionary of any generic types containing state for Form elements.</value>
        public IDictionary State
        {
            get
            {
                // Created lazily, so a State dictionary that is never read costs nothing. Once
                // created, all handlers of this event share it.
                if (state == null)
                {
                    state = new System.Collections.Specialized.HybridDictionary();
                }
                return state;
            }
        }
    }
}
