/*
 * Supplies design-time HTML by wrapping the base designer's rendering in an inline-block div.
 */
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadMonthYearPickerDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            // The inline-block wrapper lets the rendered markup sit inline with its surrounding
            // content.
            return "<div style=\"display: inline-block;\">" + base.GetDesignTimeHtml() + "</div>";
        }
    }
}
