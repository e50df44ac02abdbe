/*
 * Tree node wrapping one HtmlElement, with sibling links set by HtmlElementChildNodeList and a
 * child list created on first access to ChildNodes.
 */
namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a node within the design-time tree.  Bridges
    /// the gap between the designers and the handlers.</summary>
    internal class HtmlElementNode
    {
        #region Fields

        private readonly HtmlElement htmlElement;
        private HtmlElementNode previous;
        private HtmlElementNode next;
        /// <summary>
        /// Stays null until ChildNodes is read, so no document access happens before then.
        /// </summary>
        private HtmlElementChildNodeList childNodes;

        #endregion

        #region Constructors

        internal HtmlElementNode(HtmlElement htmlElement)
        {
            this.htmlElement = htmlElement;
        }

        #endregion

        #region Properties

        internal HtmlElement HtmlElement
        {
            get { return htmlElement; }
        }

        /// <summary>
        /// Null for a first child; Next is null for a last one.
        /// </summary>
        internal HtmlElementNode Previous
        {
            get { return previous; }
            set { previous = value; }
        }

        internal HtmlElementNode Next
        {
            get { return next; }
            set { next = value; }
        }

        internal HtmlElementChildNodeList ChildNodes
        {
            get
            {
                if (childNodes == null)
                {
                    childNodes = new HtmlElementChildNodeList(this);
                }
                return childNodes;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lets the child list call the protected factory from outside the class hierarchy.
        /// </summary>
        internal HtmlElementNode CreateChildNodeInternal(HtmlElement childHtmlElement)
        {
            return this.CreateChildNode(childHtmlElement);
        }

        /// <summary>
        /// Subclasses may return their own node type, or null to leave the element out of the child
        /// list.
        /// </summary>
        protected virtual HtmlElementNode CreateChildNode(HtmlElement childHtmlElement)
        {
            return new HtmlElementNode(childHtmlElement);
        }

        #endregion
    }
}
