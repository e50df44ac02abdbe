/*
 * Options for the modal dialog that hosts the single connection wizard. The opener builds them
 * with the dialog's URL and size, and the wizard rebuilds them from its own query string. The
 * isNew flag and the carried value travel in that query string.
 */
namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;

    [Serializable]
    internal sealed class SAPConnectionStringWizardOptions : ShowModalDialogOptions
    {
        public const string IsNewKey = @"isNew";

        internal SAPConnectionStringWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        internal SAPConnectionStringWizardOptions(Control owner)
            : base(owner)
        {
            // Fixed dialog URL and size of 580 by 720 pixels, used when an owner opens the wizard.
            this.Url = "~/Web/UI/SAP/SAPConnectionStringWizard.aspx";
            this.Width = Unit.Pixel(580);
            this.Height = Unit.Pixel(720);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
        }

        /// <summary>
        /// The dialog's carried value read as a Guid. The result depends on GuidUtil.TryParse
        /// whenever the value does not parse.
        /// </summary>
        internal Guid ConnectionStringId
        {
            get
            {
                Guid guid;
                Sequence.Utility.GuidUtil.TryParse(this.Value, out guid);
                return guid;
            }
        }

        internal bool IsNew
        {
            // Only the exact value "1" means new. Clearing the flag removes the key instead of
            // writing another value.
            get { return this.QueryString[IsNewKey] == "1"; }
            set
            {
                if (value)
                {
                    this.QueryString[IsNewKey] = "1";
                }
                else
                {
                    this.QueryString.Remove(IsNewKey);
                }
            }
        }
    }
}
