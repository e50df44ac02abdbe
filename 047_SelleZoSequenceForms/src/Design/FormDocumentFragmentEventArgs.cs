using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Represents supplemental data for element-related events that deal with document fragments.
    /// </summary>
    internal class FormDocumentFragmentEventArgs : FormElementEventArgs
    {
        // formDocument on which the document fragment belongs to
        private IFormDocument document;
        // reference form element used to locate where the controls were inserted/removed
        private IFormElement referenceElement;
        // location relative to formElement where the insertion/move/removal happened
        private FormElementLocation location;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormDocumentFragmentEventArgs"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="document">The document.</param>
        /// <param name="referenceElement">The reference element.</param>
        /// <param name="location">The location.</param>
        internal FormDocumentFragmentEventArgs(IFormElement element, IFormDocument document, IFormElement referenceElement, FormElementLocation location)
            : this(element, document, referenceElement, location, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormDocumentFragmentEventArgs"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="document">The document.</param>
        /// <param name="referenceElement">The reference element.</param>
        /// <param name="location">The location.</param>
        /// <param name="state">The state.</param>
        internal FormDocumentFragmentEventArgs(IFormElement element, IFormDocument document, IFormElement referenceElement, FormElementLocation location, IDictionary state)
            : base(element, state)
        {
            // Keeps no copy of its own; document, reference element and location are stored as
            // given, and any of them may be null.
            this.document = document;
            this.referenceElement = referenceElement;
            this.location = location;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormDocumentFragmentEventArgs"/> class.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <param name="document">The document.</param>
        /// <param name="referenceElement">The reference element.</param>
        /// <param name="location">The location.</param>
        internal FormDocumentFragmentEventArgs(IEnumerable<IFormElement> elements, IFormDocument document, IFormElement referenceElement, FormElementLocation location)
            : this(elements, document, referenceElement, location, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormDocumentFragmentEventArgs"/> class.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <param name="document">The document.</param>
        /// <param name="referenceElement">The reference element.</param>
        /// <param name="location">The location.</param>
        /// <param name="state">The state.</param>
        internal FormDocumentFragmentEventArgs(IEnumerable<IFormElement> elements, IFormDocument document, IFormElement referenceElement, FormElementLocation location, IDictionary state)
            : base(elements, state)
        {
            // Same fields as the single-element overload; the base class builds the read-only
            // element list from the sequence, so Element stays null here.
            this.document = document;
            this.referenceElement = referenceElement;
            this.location = location;
        }

        /// <summary>
        /// Gets the <see cref="IFormDocument"/> associated to this fragment.
        /// </summary>
        /// <value>
        /// The form document.
        /// </value>
        internal IFormDocument Document
        {
            // Holds the document passed at construction; nothing in this class changes it
            // afterwards.
            get { return document; }
        }

        /// <summary>
        /// Gets the reference <see cref="IFormElement"/> used to locate where the controls were inserted/removed.
        /// </summary>
        /// <value>
        /// The reference element.
        /// </value>
        internal IFormElement ReferenceElement
        {
            // May be null when the caller gave no reference element; read it together with
            // Location.
            get { return referenceElement; }
        }

        /// <summary>
        /// Gets the location relative to <see cref="FormElementEventArgs.Element"/> where the insertion/move/removal happened.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        internal FormElementLocation Location
        {
            // This location only means something together with ReferenceElement.
            get { return location; }
        }
    }
}
