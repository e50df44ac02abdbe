using System;
using SelleZo.Sequence.Studio.Utility;
using SelleZo.Sequence.Design.Configuration;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Studio.Controls
{
    /// <summary>
    /// Represents button, that opens up SEQUENCE help
    /// corresponding to the assigned title.
    /// </summary>
    public class HelpLinkButton : System.Web.UI.WebControls.LinkButton
    {
        #region Properties

        /// <summary>
        /// Gets or sets the help link title to assign the button to. You can specify
        /// title, that languages are currently supported in SEQUENCE Studio.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public string Title
        {
            get { return ViewState.Get<string>("Title", string.Empty); }
            set { ViewState.Set("Title", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use small image as SEQUENCE logo.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool UseSmallLogo
        {
            get { return ViewState.Get<bool>("UseSmallLogo", false); }
            set { ViewState.Set("UseSmallLogo", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use built in style rules.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool UseBuiltInStyle
        {
            get { return ViewState.Get<bool>("UseBuiltInStyle", true); }
            set { ViewState.Set("UseBuiltInStyle", value); }
        }

        #endregion

        #region

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Hidden by default; it becomes visible only when the title resolves to a non-empty
            // help URL.
            Style.Add("display", "none");

            if (!string.IsNullOrEmpty(Title))
            {
                // The title is first mapped to a help link id and then to a URL.
                string url = HelpLinks.GetHelpLinkUrl(HelpLinks.GetHelpLinkId(Title));

                if (url != string.Empty)
                {
                    Style.Add("display", "");
                    ToolTip = RsText.SEQUENCEHelp;
                    // Opens help in a new window and returns false to suppress the postback of the
                    // link button.
                    OnClientClick = "window.open(" + JsUtil.EncloseJsValueString(url) + ",\"_blank\"); return false;";

                    if (UseBuiltInStyle)
                    {
                        // The built-in classes provide the logo image; with UseBuiltInStyle off,
                        // CssClass is left as set by the page.
                        CssClass = UseSmallLogo ? "wzSmallHelp" : "wzHelp";
                    }
                }
            }
        }

        #endregion
    }
}
