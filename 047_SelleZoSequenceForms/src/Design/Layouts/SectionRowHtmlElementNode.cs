/*
 * Pairs an element with the section row type found for it, so section nodes can check for a header
 * or body without re-reading each element's designer extensions.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using SelleZo.Sequence.Forms.Design.Html;

    internal class SectionRowHtmlElementNode : HtmlElementNode
    {
        private readonly SectionRowHtmlElementType nodeType;

        internal SectionRowHtmlElementNode(HtmlElement htmlElement, SectionRowHtmlElementType nodeType)
            : base(htmlElement)
        {
            this.nodeType = nodeType;
        }

        internal SectionRowHtmlElementType NodeType
        {
            get { return this.nodeType; }
        }
    }
}
