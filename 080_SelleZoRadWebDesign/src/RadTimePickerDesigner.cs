/*
 * Wraps the base ControlDesigner markup in an inline-block div, so the design-time rendering sits
 * inline.
 */
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadTimePickerDesigner: System.Web.UI.Design.ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            return "<div style=\"display: inline-block;\">" + base.GetDesignTimeHtml() + "</div>";
        }
    }
}
