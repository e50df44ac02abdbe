/*
 * Dialog options for opening SAPConsumersWizard. The owner-only constructor sets the wizard URL
 * and a fixed 650 by 540 pixel dialog without scrolling or a status bar. The query constructor
 * rebuilds the options from a query string, as the wizard page does with its own request.
 */
using System.Web.UI;
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    [Serializable]
    internal class SAPConsumersWizardOptions : ShowModalDialogOptions
    {
        internal SAPConsumersWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }
        internal SAPConsumersWizardOptions(Control owner)
            : base(owner)
        {
            this.Url = "~/Web/UI/SAP/SAPConsumersWizard.aspx";
            this.Width = Unit.Pixel(650);
            this.Height = Unit.Pixel(540);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
            this.CancelPostBack = true;
        }
    }
}
