/*
 * Page for the form editor frame. The query string chooses compatibility (default "V7") and
 * read-only mode. It adds a version-specific Rad style sheet manager to a placeholder and writes a
 * global isReadOnly script at the start of the header. After pre-render completes, it adds the
 * form theme's two style sheets. Only logged-in users may open it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Utility;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Messaging;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using SelleZo.Sequence.Design.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Rad.Web;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
    public partial class FormEditorFrame : ComponentPage<IFormViewTemplate>
    {
        protected PlaceHolder RadStyleSheetManagerPlaceHolder;

        private string Compatibility
        {
            get
            {
                string compatibility = Request.QueryString["compatibility"];
                // A missing or empty value means "V7"; other values pass through unchanged, but
                // only "V8" is compared anywhere.
                return string.IsNullOrEmpty(compatibility) ? "V7" : compatibility;
            }
        }

        private bool IsReadOnly
        {
            get
            {
                bool isReadOnly;
                // TryParse leaves false for a missing or unparsable value: "True" or "true" gives
                // true, while "1" gives false.
                bool.TryParse(Request.QueryString["isReadOnly"], out isReadOnly);
                return isReadOnly;
            }
        }

        private string[] StyleSheets
        {
            get
            {
                string formControlTheme = null;

                // V8 prefers its own theme setting, and the general theme fills in when it is
                // empty; V7 or any other level goes straight to the general theme.
                if (Compatibility == "V8")
                {
                    formControlTheme = FormConfigurationUtility.FormControlThemeV8;
                }

                if (string.IsNullOrEmpty(formControlTheme))
                {
                    formControlTheme = FormConfigurationUtility.FormControlTheme;
                }


                if (!string.IsNullOrEmpty(formControlTheme))
                {
                    // Two URLs under the theme folder; a theme named "Blue" gives ~/Shared
                    // Resources/Components/Forms/Themes/Blue/layout.css and layout.designtime.css,
                    // resolved against the application root.
                    return new string[]
                    {
                        ResolveUrl("~/Shared Resources/Components/Forms/Themes/" + formControlTheme + "/layout.css"),
                        ResolveUrl("~/Shared Resources/Components/Forms/Themes/" + formControlTheme + "/layout.designtime.css"),
                    };
                }
                else
                {
                    // With no theme configured, no style sheet links are added.
                    return new string[0];
                }
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Control radStyleSheetManager;

            // Only the exact string "V8" selects the V8 adapter; any other value, including an
            // unknown one, gets V7.
            if (Compatibility == "V8")
            {
                radStyleSheetManager = new RadRadStyleSheetManagerAdapterV8();
            }
            else
            {
                radStyleSheetManager = new RadRadStyleSheetManagerAdapterV7();
            }

            RadStyleSheetManagerPlaceHolder.Controls.Add(radStyleSheetManager);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The component is loaded and the child controls, including the style sheet adapter,
            // are created during load rather than later.
            this.EnsureComponent();
            this.EnsureChildControls();
            // The handler is subscribed here, so the links are added after every control's
            // PreRender has finished.
            Page.PreRenderComplete += new EventHandler(this.OnPagePreRenderComplete);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Same header script as the data model toolbox: it is inserted at index 0, and the
            // boolean is lowercased into a valid JavaScript literal.
            Page.Header.Controls.AddAt(0, new LiteralControl(@"
                <script language='javascript' type='text/javascript'>
                    var isReadOnly = " + IsReadOnly.ToString().ToLower() + @";
                </script>"));
            base.OnPreRender(e);
        }

        private void OnPagePreRenderComplete(object sender, EventArgs e)
        {
            // Header is null when the page has no server-side head, and then no style sheets are
            // added.
            if (Page.Header != null)
            {
                foreach (string styleSheet in StyleSheets)
                {
                    HtmlLink styleSheetLink = new HtmlLink();
                    styleSheetLink.Href = styleSheet;
                    styleSheetLink.Attributes.Add("type", "text/css");
                    styleSheetLink.Attributes.Add("rel", "stylesheet");
                    // Each link is appended at the end of the header, after the controls already
                    // there.
                    this.Page.Header.Controls.Add(styleSheetLink);
                }
            }
        }

        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }

        /// <summary>
        /// Compatibility V7 adapter for RadStyleSheetManager
        /// </summary>
        private partial class RadRadStyleSheetManagerAdapterV7 : Control
        {
            private RadStyleSheetManager styleSheetManager;

            /// <summary>
            /// The adapter's only child is a RadStyleSheetManager.
            /// </summary>
            protected override void CreateChildControls()
            {
                this.styleSheetManager = new RadStyleSheetManager();
                Controls.Add(this.styleSheetManager);
            }

            protected override void OnInit(EventArgs e)
            {
                base.OnInit(e);
                // Creating the children during Init makes the style sheet manager exist early in
                // the page lifecycle.
                EnsureChildControls();
            }


            private void RegisterCssReferences(ISkinnableControl control, string skin)
            {
                ((System.Web.UI.Control)control).Page = this.Page;
                control.Skin = skin;

                control.RegisterWithScriptManager = false;
                control.EnableAjaxSkinRendering = true;

                this.styleSheetManager.RegisterSkinnableControl(control);
            }
        }


        /// <summary>
        /// Compatibility V8 adapter for RadStyleSheetManager
        /// </summary>
        private partial class RadRadStyleSheetManagerAdapterV8 : Control
        {
            private RadStyleSheetManager styleSheetManager;

            /// <summary>
            /// Builds the same structure as the V7 adapter; only the chosen class differs by
            /// compatibility.
            /// </summary>
            protected override void CreateChildControls()
            {
                this.styleSheetManager = new RadStyleSheetManager();
                Controls.Add(this.styleSheetManager);
            }

            protected override void OnInit(EventArgs e)
            {
                base.OnInit(e);
                EnsureChildControls();
            }


            private void RegisterCssReferences(ISkinnableControl control, string skin)
            {
                ((System.Web.UI.Control)control).Page = this.Page;
                control.Skin = skin;

                control.RegisterWithScriptManager = false;
                control.EnableAjaxSkinRendering = true;

                this.styleSheetManager.RegisterSkinnableControl(control);
            }
        }
    }
}
