/*
 * Modal dialog options for the colour picker page. The public constructor sets the page URL, a 345
 * by 300 pixel size with no scrolling or status bar, and leaves postback enabled. The internal
 * constructor only passes a query through to the base.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Common.Pages
{
    public class ColorPickerOptions : ShowModalDialogOptions
    {
        internal ColorPickerOptions(Control owner, string query)
            : base(owner, query)
        {

        }

        public ColorPickerOptions(Control owner)
            : base(owner)
        {
            this.Url = "~/Web/UI/Common/Pages/ColorPicker.aspx";
            this.Width = Unit.Pixel(345);
            this.Height = Unit.Pixel(300);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
            this.CancelPostBack = false;
        }
    }
}
