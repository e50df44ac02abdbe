/*
 * Shows the window manager at design time as the standard ControlDesigner placeholder box, not its
 * rendered markup.
 */
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadWindowManagerDesigner : ControlDesigner
    {
        public RadWindowManagerDesigner()
        {
        }

        public override string GetDesignTimeHtml()
        {
            return this.CreatePlaceHolderDesignTimeHtml();
        }
    }
}
