/*
 * Describes how to open the function wizard page as a modal dialog: a fixed 780 by 595 pixel
 * window with no scrolling and no status bar. The other constructor instead passes a query string
 * to the base options.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.SAPConnector.Models;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models
{
    internal sealed class FunctionWizardOptions : SAPConsumerPageOptions
    {
        internal FunctionWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        internal FunctionWizardOptions(Control owner)
            : base(owner)
        {
            this.Url = "~/Web/UI/SAP/Models/FunctionWizard.aspx";
            this.Width = Unit.Pixel(780);
            this.Height = Unit.Pixel(595);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
        }
    }

}
