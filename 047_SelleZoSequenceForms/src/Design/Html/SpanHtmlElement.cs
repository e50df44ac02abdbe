namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a &lt;span&gt; element.
    /// </summary>
    /// <seealso cref="T:HtmlElement" />
    internal class SpanHtmlElement : HtmlElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpanHtmlElement"/> class.
        /// </summary>
        public SpanHtmlElement()
        {
        }
    }
}
