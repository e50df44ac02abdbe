namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a &lt;tr&gt; element.
    /// </summary>
    internal sealed class TableRowHtmlElement : HtmlElement
    {
        public TableRowHtmlElement()
        {
        }
    }
}
