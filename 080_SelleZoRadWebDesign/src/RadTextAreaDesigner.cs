/*
 * Wraps the base design-time markup in an inline-block div, so the text area sits inline while
 * keeping block sizing.
 */
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadTextAreaDesigner : ControlDesigner
    {
        public RadTextAreaDesigner()
        {
        }

        public override string GetDesignTimeHtml()
        {
            return "<div style=\"display: inline-block;\">" + base.GetDesignTimeHtml() + "</div>";
        }
    }
}
