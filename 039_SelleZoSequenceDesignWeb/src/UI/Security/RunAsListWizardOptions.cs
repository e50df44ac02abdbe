/*
 * Describes the modal dialog that opens RunAsListWizard. One constructor reads settings back from
 * a query string; the other sets the page URL and a fixed, non-scrolling size of 650 by 400
 * pixels.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security.UI;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class RunAsListWizardOptions : ShowModalDialogOptions
    {
        public RunAsListWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        public RunAsListWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/Security/RunAsListWizard.aspx";
            Width = Unit.Pixel(650);
            Height = Unit.Pixel(400);
            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;
        }
    }
}
