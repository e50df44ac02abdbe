/*
 * Designs one wizard step as a container framed at 85% width and 100 pixels high, with a
 * placeholder asking for controls while it is empty.
 */
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadWizardStepDesigner : ContainerControlDesigner
    {
        public RadWizardStepDesigner()
		{
			FrameStyle.Width = Unit.Percentage(85);
			FrameStyle.Height = Unit.Pixel(100);
		}
		
		protected override string GetEmptyDesignTimeHtml()
		{
			return CreatePlaceHolderDesignTimeHtml(string.Format("Add controls to RadWizardStep ..."));
		}
    }
}
