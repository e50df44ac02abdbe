/*
 * Control designer for the editor whose GetDesignTimeHtml returns the base ControlDesigner markup
 * unchanged.
 */
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadEditorDesigner : ControlDesigner
    {
        public RadEditorDesigner()
        {
        }

        public override string GetDesignTimeHtml()
        {
            return base.GetDesignTimeHtml();
        }
    }
}
