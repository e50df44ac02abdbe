using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents a designer for <see cref="DivHtmlElement"/>.
    /// </summary>
    /// <seealso cref="T:IHtmlElementDesigner" />
    internal class DivHtmlElementDesigner : HtmlElementDesigner<DivHtmlElement>
    {
        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="DivHtmlElementDesigner"/> class.
        /// </summary>
        internal DivHtmlElementDesigner(IFormElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Divs can be moved, resized, nested into and edited in place.
        /// </summary>
        protected override bool DefaultAllowResize
        {
            get { return true; }
        }

        protected override bool DefaultAllowMove
        {
            get { return true; }
        }

        protected override bool DefaultCanHaveChildren
        {
            get { return true; }
        }

        protected override bool DefaultAllowContentEdit
        {
            get { return true; }
        }

        #endregion
    }
}
