namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a &lt;td&gt; or &lt;th&gt; element; its spans are the rowspan and colspan
    /// attributes as written.
    /// </summary>
    internal class TableCellHtmlElement : HtmlElement
    {
        public TableCellHtmlElement()
        {
        }

        public string RowSpan
        {
            get { return GetAttribute("rowspan"); }
            set { SetAttribute("rowspan", value); }
        }

        public string ColSpan
        {
            get { return GetAttribute("colspan"); }
            set { SetAttribute("colspan", value); }
        }
    }
}

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a &lt;th&gt; element.
    /// </summary>
    internal sealed class TableHeaderCellHtmlElement : TableCellHtmlElement
    {
        public TableHeaderCellHtmlElement()
        {
        }
    }
}
