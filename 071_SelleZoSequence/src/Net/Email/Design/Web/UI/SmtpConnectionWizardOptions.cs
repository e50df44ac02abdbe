/*
 * Options for the single-connection wizard dialog. The owner constructor sets the dialog's URL and
 * size for opening it. The query constructor rebuilds the options on the dialog page from what the
 * opener passed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class SmtpConnectionWizardOptions : ShowModalDialogOptions
    {
        internal const string IsNewKey = "isNew";

        internal SmtpConnectionWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        internal SmtpConnectionWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/NET/Email/SmtpConnectionWizard.aspx";
            Width = Unit.Pixel(540);
            Height = Unit.Pixel(460);
            Scrollable = false;
            ShowStatusBar = false;
        }

        /// <summary>
        /// Whether the parse succeeded is ignored; the Guid the call outputs is returned either
        /// way.
        /// </summary>
        internal Guid ConnectionId
        {
            get
            { 
                Guid id;
                GuidUtil.TryParse(Value, out id);
                return id;
            }
        }

        /// <summary>
        /// Stored as "1" under the isNew key. Setting false removes the key, so any other value,
        /// for example isNew=true, reads as false.
        /// </summary>
        internal bool IsNew
        {
            get
            {
                return QueryString[IsNewKey] == "1";
            }

            set
            {
                if (value)
                {
                    QueryString[IsNewKey] = "1";
                }
                else
                {
                    QueryString.Remove(IsNewKey);
                }
            }
        }
    }
}
