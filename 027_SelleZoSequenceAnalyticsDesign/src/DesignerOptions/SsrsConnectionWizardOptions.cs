/*
 * Option classes for two modal dialogs: the single-connection wizard and the connections manager.
 * The constructor taking an owner sets the dialog URL, size and display flags for a caller opening
 * the dialog. The constructor taking a query rebuilds the options from the request on the dialog
 * page itself. The wizard options also carry an IsNew flag in the query string.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
    public class SsrsConnectionWizardOptions : ShowModalDialogOptions
    {
        internal const string IsNewKey = "isNew";

        internal SsrsConnectionWizardOptions(Control owner, string query)
            : base(owner, query)
        { }

        internal SsrsConnectionWizardOptions(Control owner)
            : base(owner)
        {
            this.Url = "~/Web/UI/Analytics/DesignerOptions/SsrsConnectionWizard.aspx";
            this.Width = Unit.Pixel(540);
            this.Height = Unit.Pixel(370);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.CancelPostBack = false;
        }

        internal Guid ConnectionId
        {
            get
            {
                Guid result;
                // Whether parsing succeeded is ignored; the parsed result is returned either way.
                GuidUtil.TryParse(this.Value, out result);
                return result;
            }
        }

        internal bool IsNew
        {
            // Only the exact string "1" counts as new; a missing key or any other value reads as
            // false.
            get { return this.QueryString[IsNewKey] == "1"; }
            set
            {
                if (value)
                {
                    this.QueryString[IsNewKey] = "1";
                }
                else
                {
                    // False is stored by removing the key rather than writing "0".
                    this.QueryString.Remove(IsNewKey);
                }
            }
        }
    }

    public class SsrsConnectionsWizardOptions : ShowModalDialogOptions
    {
        internal SsrsConnectionsWizardOptions(Control owner, string query)
            : base(owner, query)
        { }

        internal SsrsConnectionsWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/Analytics/DesignerOptions/SsrsConnectionsManager.aspx";
            Width = Unit.Pixel(530);
            Height = Unit.Pixel(450);
            ShowStatusBar = false;
            Scrollable = false;
        }

        internal Guid ConnectionId
        {
            get
            {
                // An empty Value gives Guid.Empty; a non-empty Value that is not a GUID makes the
                // Guid constructor throw.
                return !string.IsNullOrEmpty(Value) ? new Guid(Value) : Guid.Empty;
            }
        }
    }
}
