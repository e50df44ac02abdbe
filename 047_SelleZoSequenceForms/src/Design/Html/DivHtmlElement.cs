using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a &lt;div&gt; element.
    /// </summary>
    /// <seealso cref="T:HtmlElement" />
    internal class DivHtmlElement : HtmlElement
    {
        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="DivHtmlElement"/> class.
        /// </summary>
        public DivHtmlElement()
        {
        }

        #endregion
    }
}
