/*
 * Builds a view of a layout element whose children are its row elements, such as header, footer,
 * section and placeholder. Each child is tagged with the row type that its designer extension
 * reports, so callers can ask whether a header or footer exists and can walk the rows in order.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using SelleZo.Sequence.Forms.Design.Html;

    internal class LayoutHtmlElementNode : HtmlElementNode
    {
        internal LayoutHtmlElementNode(HtmlElement htmlElement)
            : base(htmlElement)
        {
        }

        internal bool HasHeader
        {
            get { return this.HasRow(LayoutRowHtmlElementType.Header); }
        }

        internal bool HasFooter
        {
            get { return this.HasRow(LayoutRowHtmlElementType.Footer); }
        }

        protected override HtmlElementNode CreateChildNode(HtmlElement childHtmlElement)
        {
            HtmlElementDesigner designer = childHtmlElement.Designer;

            // A child counts as a row only if one of its extensions derives from
            // LayoutRowHtmlElementDesignerExtensionBase; otherwise null is returned and the child
            // gets no typed node.
            if (designer.HasExtensions)
            {
                LayoutRowHtmlElementDesignerExtensionBase extension =
                    designer.Extensions.Find<LayoutRowHtmlElementDesignerExtensionBase>();

                if (extension != null)
                {
                    return new LayoutRowHtmlElementNode(childHtmlElement, extension.RowType);
                }
            }

            return null;
        }

        private bool HasRow(LayoutRowHtmlElementType nodeType)
        {
            // The cast in the loop relies on CreateChildNode producing only
            // LayoutRowHtmlElementNode instances; the scan stops at the first match.
            foreach (LayoutRowHtmlElementNode child in this.ChildNodes)
            {
                if (child.NodeType == nodeType)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
