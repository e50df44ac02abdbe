using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a generic designer for <see cref="HtmlElement"/>.
    /// </summary>
    /// <seealso cref="T:HtmlElementDesigner" />
    internal class GenericHtmlElementDesigner : HtmlElementDesigner<HtmlElement>
    {
        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericHtmlElementDesigner"/> class.
        /// </summary>
        internal GenericHtmlElementDesigner(IFormElement element)
            : base(element)
        {
        }

        #endregion
    }
}
