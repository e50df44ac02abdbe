/*
 * Placeholder that renders its children only when ShouldRender is true. The flag is a plain field,
 * not view state, so it starts as false on every request.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    internal class XmlSchemaTreeViewEditNodePlaceHolder : PlaceHolder, INamingContainer
    {
        private bool shouldRender;
        
        internal bool ShouldRender
        {
            get { return shouldRender; }
            set { shouldRender = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (ShouldRender)
                base.Render(writer);
        }
    }
}
