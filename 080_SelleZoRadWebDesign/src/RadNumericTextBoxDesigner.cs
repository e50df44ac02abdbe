/*
 * Wraps the base design-time HTML in an inline-block div, so the designer renders the control
 * inline.
 */
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadNumericTextBoxDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            return "<div style=\"display: inline-block;\">" + base.GetDesignTimeHtml() + "</div>";
        }
    }
}
