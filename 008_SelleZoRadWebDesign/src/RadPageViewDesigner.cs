/*
 * Design-time view for a page view container: it draws its frame at full width and shows a
 * placeholder prompt while it holds no controls.
 */
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadPageViewDesigner : ContainerControlDesigner
    {
        public RadPageViewDesigner()
        {
            this.FrameStyle.Width = Unit.Percentage(100);
        }

        protected override string GetEmptyDesignTimeHtml()
        {
            return CreatePlaceHolderDesignTimeHtml(string.Format("Add controls to RadPageView ..."));
        }
    }
}
