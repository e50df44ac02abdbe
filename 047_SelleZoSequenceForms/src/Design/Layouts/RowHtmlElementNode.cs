/*
 * Views a row element whose only child nodes are its columns. A child gets a plain node only when
 * its designer carries the column extension, and any other child yields null.
 * RowHtmlElementActionList relies on this to tell an empty row from one that has columns.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using SelleZo.Sequence.Forms.Design.Html;

    internal sealed class RowHtmlElementNode : HtmlElementNode
    {
        internal RowHtmlElementNode(HtmlElement htmlElement)
            : base(htmlElement)
        {
        }

        protected override HtmlElementNode CreateChildNode(HtmlElement childHtmlElement)
        {
            HtmlElementDesigner designer = childHtmlElement.Designer;

            if (designer.HasExtensions && designer.Extensions.Contains<ColumnHtmlElementDesignerExtension>())
            {
                return new HtmlElementNode(childHtmlElement);
            }

            return null;
        }
    }
}
