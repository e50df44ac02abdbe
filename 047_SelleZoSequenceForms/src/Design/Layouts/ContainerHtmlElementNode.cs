namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using SelleZo.Sequence.Forms.Design.Html;

    /// <summary>
    /// Represents a layout container element node.
    /// </summary>
    internal sealed class ContainerHtmlElementNode : HtmlElementNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerHtmlElementNode"/> class.
        /// </summary>
        /// <param name="htmlElement">The HTML element taken as base for the structure.</param>
        internal ContainerHtmlElementNode(HtmlElement htmlElement)
            : base(htmlElement)
        {
        }

        /// <summary>
        /// Creates a child node.
        /// </summary>
        /// <param name="childHtmlElement">An HTML element.</param>
        /// <returns>Child structure.</returns>
        protected override HtmlElementNode CreateChildNode(HtmlElement childHtmlElement)
        {
            // Only children carrying a row extension become nodes; anything else yields null.
            var htmlDesigner = childHtmlElement.Designer;

            // HasExtensions is checked first so Extensions is read only when extensions exist.
            if (htmlDesigner.HasExtensions && htmlDesigner.Extensions.Find<RowHtmlElementDesignerExtension>() != null)
            {
                return new RowHtmlElementNode(childHtmlElement);
            }

            return null;
        }
    }
}
