/*
 * Options for the modal dialog that hosts the connection list page. They are built either from a
 * query string or from an owner with fixed URL and size.
 */
namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;

    internal class SAPConnectionStringsWizardOptions : ShowModalDialogOptions
    {
        internal SAPConnectionStringsWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        internal SAPConnectionStringsWizardOptions(Control owner)
            : base(owner)
        {
            // Fixed dialog URL and size of 650 by 400 pixels. CancelPostBack is also set to true.
            this.Url = "~/Web/UI/SAP/SAPConnectionStringsWizard.aspx";
            this.Width = Unit.Pixel(650);
            this.Height = Unit.Pixel(400);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
            this.CancelPostBack = true;
        }
    }
}
