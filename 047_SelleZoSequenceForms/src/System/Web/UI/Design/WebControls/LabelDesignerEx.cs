/*
 * Wraps the base label's design-time HTML in an inline-block div, so it keeps inline flow.
 */
namespace System.Web.UI.Design.WebControls
{
    public sealed class LabelDesignerEx : LabelDesigner
    {
        public override string GetDesignTimeHtml()
        {
            return "<div style=\"display: inline-block;\">" + base.GetDesignTimeHtml() + "</div>";
        }
    }
}
