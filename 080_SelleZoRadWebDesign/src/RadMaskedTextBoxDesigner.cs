/*
 * Wraps the base design-time HTML in an inline-block div so the control renders inline.
 */
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadMaskedTextBoxDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            return "<div style=\"display: inline-block;\">" + base.GetDesignTimeHtml() + "</div>";
        }
    }
}
