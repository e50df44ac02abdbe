/*
 * Renders a table whose only attributes are cellpadding and cellspacing of 0, plus class when
 * CssClass is set; skipping the base call drops id, style and all other attributes.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    internal class SimpleContainerTable : Table
    {
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            if (!string.IsNullOrEmpty(this.CssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
            }
        }
    }
}
