/*
 * Views a section element whose children are its header and body rows. Each child is tagged with
 * the section row type that its designer extension reports. The section action list uses HasHeader
 * and HasBody to offer only the parts that are missing.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using SelleZo.Sequence.Forms.Design.Html;

    internal class SectionHtmlElementNode : HtmlElementNode
    {
        internal SectionHtmlElementNode(HtmlElement htmlElement)
            : base(htmlElement)
        {
        }

        internal bool HasHeader
        {
            get { return this.HasRow(SectionRowHtmlElementType.Header); }
        }

        internal bool HasBody
        {
            get { return this.HasRow(SectionRowHtmlElementType.Body); }
        }

        protected override HtmlElementNode CreateChildNode(HtmlElement childHtmlElement)
        {
            HtmlElementDesigner designer = childHtmlElement.Designer;

            // Children without a section row extension yield null and get no typed node.
            if (designer.HasExtensions)
            {
                SectionRowHtmlElementDesignerExtensionBase extension =
                    designer.Extensions.Find<SectionRowHtmlElementDesignerExtensionBase>();

                if (extension != null)
                {
                    return new SectionRowHtmlElementNode(childHtmlElement, extension.RowType);
                }
            }

            return null;
        }

        private bool HasRow(SectionRowHtmlElementType nodeType)
        {
            // The cast relies on CreateChildNode producing only SectionRowHtmlElementNode
            // instances; the scan stops at the first row of the wanted type.
            foreach (SectionRowHtmlElementNode child in this.ChildNodes)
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
