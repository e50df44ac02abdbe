/*
 * Holds in ViewState the settings every skinned control shares, so they survive postbacks, and
 * during prerender registers the chosen skin's stylesheet. Each getter falls back to a fixed value
 * when its key was never set: an empty skin, Classic mode, and true for the three
 * embedded-resource switches. ResolvedRenderMode asks SkinnedControlHelper to turn the requested
 * mode into one the concrete control type supports.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Base of the library's skinned controls: a named skin, a render mode and the switches for
    /// the embedded stylesheets and scripts.
    /// </summary>
    public abstract partial class RadWebControl : WebControl, ISkinnableControl
    {
        /// <summary>
        /// Without a tag argument the control renders as a div.
        /// </summary>
        protected RadWebControl()
            : base(HtmlTextWriterTag.Div)
        {
        }

        protected RadWebControl(HtmlTextWriterTag tag)
            : base(tag)
        {
        }

        [DefaultValue("")]
        public virtual string Skin
        {
            // An unset key yields the empty string rather than null, so callers can test it with
            // string.IsNullOrEmpty or compare it directly.
            get { return (string)ViewState["Skin"] ?? string.Empty; }
            set { ViewState["Skin"] = value; }
        }

        [DefaultValue(RenderMode.Classic)]
        public virtual RenderMode RenderMode
        {
            // An unset key yields Classic, matching the DefaultValue attribute, so the designer
            // writes no markup for an unchanged mode.
            get { return ViewState["RenderMode"] == null ? RenderMode.Classic : (RenderMode)ViewState["RenderMode"]; }
            set { ViewState["RenderMode"] = value; }
        }

        [Browsable(false)]
        public RenderMode ResolvedRenderMode
        {
            // Computed on every read from the stored mode and the control's type; nothing is
            // cached or stored.
            get { return SkinnedControlHelper.ResolveRenderMode(this, RenderMode); }
        }

        [DefaultValue(true)]
        public virtual bool EnableEmbeddedSkins
        {
            // Null counts as true: a switch is off only after false has been stored.
            get { return ViewState["EnableEmbeddedSkins"] == null || (bool)ViewState["EnableEmbeddedSkins"]; }
            set { ViewState["EnableEmbeddedSkins"] = value; }
        }

        [DefaultValue(true)]
        public virtual bool EnableEmbeddedScripts
        {
            get { return ViewState["EnableEmbeddedScripts"] == null || (bool)ViewState["EnableEmbeddedScripts"]; }
            set { ViewState["EnableEmbeddedScripts"] = value; }
        }

        [DefaultValue(true)]
        public virtual bool EnableEmbeddedBaseStylesheet
        {
            get { return ViewState["EnableEmbeddedBaseStylesheet"] == null || (bool)ViewState["EnableEmbeddedBaseStylesheet"]; }
            set { ViewState["EnableEmbeddedBaseStylesheet"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The stylesheet is registered only when both conditions hold; an empty Skin registers
            // nothing here even with embedded skins on.
            if (EnableEmbeddedSkins && !string.IsNullOrEmpty(Skin))
            {
                SkinRegistrar.RegisterSkinStyleSheet(this, Skin);
            }
        }
    }
}
