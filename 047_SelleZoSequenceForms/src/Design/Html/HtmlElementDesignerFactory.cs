using System;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Creates the designer of a plain HTML element of the form document by its tag name; a tag
    /// with no designer of its own gets the generic one.
    /// </summary>
    internal static class HtmlElementDesignerFactory
    {
        internal static FormElementDesigner CreateHtmlElementDesigner(IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            string tagName = element.TagName ?? String.Empty;

            switch (tagName.ToLowerInvariant())
            {
                case "div":
                    return new DivHtmlElementDesigner(element);
                case "span":
                    return new SpanHtmlElementDesigner(element);
                case "input":
                    return new InputHtmlElementDesigner(element);
                case "a":
                    return new HtmlElementDesigner<AnchorHtmlElement>(element);
                case "table":
                    return new TableHtmlElementDesigner(element);
                case "tr":
                    return new TableRowHtmlElementDesigner(element);
                case "td":
                    return new TableDataCellHtmlElementDesigner(element);
                case "th":
                    return new TableHeaderCellHtmlElementDesigner(element);
                default:
                    return new GenericHtmlElementDesigner(element);
            }
        }
    }
}
