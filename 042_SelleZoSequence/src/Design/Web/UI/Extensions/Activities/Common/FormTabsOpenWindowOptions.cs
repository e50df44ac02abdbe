/*
 * Sets up the pop-up window that hosts the form-tabs wizard page: a centred window of 750 by 500
 * pixels, scrollable and resizable, with no toolbar, location bar, directories, status bar or menu
 * bar.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Common
{
    public class FormTabsOpenWindowOptions : OpenWindowOptions
    {
        public FormTabsOpenWindowOptions(Control owner)
            : base(owner)
		{
            // The path is resolved from the application root.
            Url = "~/Web/UI/Extensions/Activities/Common/FormTabsWizard.aspx";

            Center = true;
			ShowToolBar = false;
			ShowLocation = false;
			ShowDirectories = false;
			ShowStatusBar = false;
            ShowMenuBar = false;
			Scrollable = true;
			Resizable = true;
			CopyHistory = false;
            Width = Unit.Pixel(750);
            Height = Unit.Pixel(500);
        }
    }
}
