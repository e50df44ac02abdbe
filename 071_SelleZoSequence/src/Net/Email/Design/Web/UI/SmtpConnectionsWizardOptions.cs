/*
 * Options for the connection-picker dialog. The owner constructor sets the dialog's URL and size
 * and sets CancelPostBack. The query constructor rebuilds the options on the dialog page.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class SmtpConnectionsWizardOptions : ShowModalDialogOptions
    {
        internal SmtpConnectionsWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        internal SmtpConnectionsWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/NET/Email/SmtpConnectionsWizard.aspx";
            Width = Unit.Pixel(650);
            Height = Unit.Pixel(540);
            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;
            CancelPostBack = true;
        }

        /// <summary>
        /// The name the picker starts from is read from Value.
        /// </summary>
        internal string ConnectionName
        {
            get
            {
                return Value;
            }
        }
    }
}
