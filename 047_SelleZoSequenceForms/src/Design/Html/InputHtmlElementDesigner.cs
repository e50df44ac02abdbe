using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a designer for <see cref="InputHtmlElement"/>.
    /// </summary>
    /// <seealso cref="T:IHtmlElementDesigner" />
    internal class InputHtmlElementDesigner : HtmlElementDesigner<InputHtmlElement>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputHtmlElementDesigner"/> class.
        /// </summary>
        internal InputHtmlElementDesigner(IFormElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Inputs can be resized and moved in the designer.
        /// </summary>
        protected override bool DefaultAllowResize
        {
            get { return true; }
        }

        protected override bool DefaultAllowMove
        {
            get { return true; }
        }
    }
}
