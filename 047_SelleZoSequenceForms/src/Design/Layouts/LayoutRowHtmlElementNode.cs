/*
 * Pairs an element with the layout row type found for it, so layout nodes can test sibling types
 * without re-reading each element's designer extensions.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using SelleZo.Sequence.Forms.Design.Html;

    internal class LayoutRowHtmlElementNode : HtmlElementNode
    {
        private readonly LayoutRowHtmlElementType nodeType;

        internal LayoutRowHtmlElementNode(HtmlElement htmlElement, LayoutRowHtmlElementType nodeType)
            : base(htmlElement)
        {
            this.nodeType = nodeType;
        }

        internal LayoutRowHtmlElementType NodeType
        {
            get { return this.nodeType; }
        }
    }
}
