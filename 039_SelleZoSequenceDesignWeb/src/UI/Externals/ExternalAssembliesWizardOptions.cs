using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Web;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Externals
{
    /// <summary>
    /// External Assemblies List wizard options.
    /// </summary>
    [Serializable]
    public class ExternalAssembliesWizardOptions : ShowModalDialogOptions
    {
        /// <summary>
        /// Used by the dialog page itself to read the options back from its query string.
        /// </summary>
        internal ExternalAssembliesWizardOptions(Control owner, String query) : base(owner, query)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalAssembliesWizardOptions"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public ExternalAssembliesWizardOptions(Control owner) : base(owner)
        {
            // Used by a calling page; sets the dialog URL and its default size and behaviour.
            this.Url = "~/Web/UI/Externals/ExternalAssembliesWizard.aspx";
            // default settings
            this.Width = Unit.Pixel(650);
            // Fixed size of 650 by 540 pixels.
            this.Height = Unit.Pixel(540);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
            // The dialog does not cause a postback on the calling page when the user cancels.
            this.CancelPostBack = true;
        }
    }
}
