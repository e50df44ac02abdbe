/*
 * Lazily lists the direct child nodes of one HtmlElementNode, reading the parent's form document
 * the first time any member needs the items. Each child whose designer is an HtmlElementDesigner
 * gets a node from the parent's CreateChildNodeInternal, and the nodes are linked to their
 * siblings through Previous and Next. Once built, the list is kept, so later changes to the
 * document are not seen by this instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represent a list of child nodes for a 
    /// control.</summary>
    internal sealed class HtmlElementChildNodeList : IEnumerable<HtmlElementNode>
    {
        #region Fields

        private List<HtmlElementNode> items;
        private IFormElement formElement;
        private IFormDocument document;
        private readonly HtmlElementNode parent;
        #endregion

        #region Constructors

        internal HtmlElementChildNodeList(HtmlElementNode parent)
        {
            this.parent = parent;
            // The parent's HtmlElement must already have been initialized with its designer;
            // otherwise FormElement is null and reading Document throws.
            this.formElement = parent.HtmlElement.FormElement;
            this.document = formElement.Document;
        }

        #endregion

        #region Properties
        internal HtmlElementNode Parent
        {
            get { return parent; }
        }

        internal int Count
        {
            get
            {
                EnsureChildNodes();
                return items.Count;
            }
        }

        internal HtmlElementNode this[int index]
        {
            get
            {
                EnsureChildNodes();
                // An out-of-range index throws as List<T> does.
                return items[index];
            }
        }

        #endregion

        #region Methods
        internal HtmlElementNode Find(HtmlElement htmlElement)
        {
            EnsureChildNodes();
            foreach (HtmlElementNode htmlElementNode in items)
            {
                // Matches by reference; null is returned when no child wraps the given element.
                if (htmlElementNode.HtmlElement == htmlElement)
                {
                    return htmlElementNode;
                }
            }
            return null;
        }

        #endregion

        #region InnerTypes
        public IEnumerator<HtmlElementNode> GetEnumerator()
        {
            EnsureChildNodes();
            return items.GetEnumerator();
        }

        internal int IndexOf(HtmlElementNode node)
        {
            EnsureChildNodes();
            return items.IndexOf(node);
        }

        private void EnsureChildNodes()
        {
            if (items == null)
            {
                items = new List<HtmlElementNode>();

                // Only elements with an HtmlElementDesigner count, and the first such element in
                // the content is skipped.
                IEnumerable<IFormElement> children = document.GetElementContent(formElement)
                    .Where(t => t.Designer is HtmlElementDesigner).Skip(1);

                // Holds the DesignerIds found inside children already taken, so an element nested
                // in a child is not listed as a direct child. For a sequence A, A1, B where A1
                // lies inside A, A and B become nodes and A1 is ignored.
                List<string> ignoreChildren = new List<string>();
                foreach (IFormElement childElement in children)
                {
                    if (!ignoreChildren.Contains(childElement.DesignerId))
                    {
                        HtmlElementDesigner childDesigner = (HtmlElementDesigner)childElement.Designer;
                        HtmlElementNode node = parent.CreateChildNodeInternal(childDesigner.HtmlElement);
                        // A null node leaves the element out, yet its content is still added to
                        // the ignore list below.
                        if (node != null)
                        {
                            items.Add(node);
                            if (items.Count > 1)
                            {
                                HtmlElementNode lastNode = items[items.Count - 2];
                                node.Previous = lastNode;
                                lastNode.Next = node;
                            }
                        }

                        ignoreChildren.AddRange(document.GetElementContent(childElement).Select(e => e.DesignerId));
                    }
                }
            }
        }

        #endregion

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
