namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a &lt;input&gt; element.
    /// </summary>
    /// <seealso cref="T:HtmlElement" />
    internal class InputHtmlElement : HtmlElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputHtmlElement"/> class.
        /// </summary>
        public InputHtmlElement()
        {
        }
    }
}
