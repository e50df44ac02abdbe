using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Design.Configuration;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// Provides the Help button for the Dynamic UI
    /// </summary>
    public class HelpLinkButton : LinkButton
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        [Browsable(true)]
        public string Title
        {
            get { return ViewState.Get("Title", string.Empty); }
            set { ViewState.Set("Title", value); }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether [use small logo].
        /// </summary>
        /// <value><c>true</c> if [use small logo]; otherwise, <c>false</c>.</value>
        [Browsable(true)]
        public bool UseSmallLogo
        {
            get { return ViewState.Get("UseSmallLogo", false); }
            set { ViewState.Set("UseSmallLogo", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use built in style].
        /// </summary>
        /// <value><c>true</c> if [use built in style]; otherwise, <c>false</c>.</value>
        [Browsable(true)]
        public bool UseBuiltInStyle
        {
            get { return ViewState.Get("UseBuiltInStyle", true); }
            set { ViewState.Set("UseBuiltInStyle", value); }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
			// The button stays hidden unless a help URL is found for its title.
			this.Style.Add("display", "none");

            if (!string.IsNullOrEmpty(Title))
            {
                // Title is first mapped to a help link id, and the URL is then resolved from that
                // id.
                var url = HelpLinks.GetHelpLinkUrl(HelpLinks.GetHelpLinkId(Title));
                // An empty URL means no help exists for this title, so the button stays hidden.
                if (url != String.Empty)
                {
                    this.Style.Add("display", "inline-block");
                    this.ToolTip = DesignRs.SEQUENCEHelp;
                    // Opens help in a new window; return false stops the postback a LinkButton
                    // would otherwise make.
                    this.OnClientClick = "window.open(" + JsUtil.EncloseJsValueString(url) + ",\"_blank\"); return false;";
                    if (UseBuiltInStyle)
                    {
                        // The small-logo choice only applies when the built-in style is used;
                        // otherwise the existing CssClass is kept.
                        this.CssClass = UseSmallLogo ? "wzSmallHelp" : "wzHelp";
                    }
                }
            }
        }
    }
}
