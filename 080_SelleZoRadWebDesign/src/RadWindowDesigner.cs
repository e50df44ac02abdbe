/*
 * Shows the window at design time as the standard ControlDesigner placeholder box instead of its
 * rendered markup.
 */
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadWindowDesigner : ControlDesigner
    {
        public RadWindowDesigner()
        {
        }

        public override string GetDesignTimeHtml()
        {
            return this.CreatePlaceHolderDesignTimeHtml();
        }
    }
}
