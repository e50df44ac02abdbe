using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Base of the library's data-bound controls: ASP.NET data binding plus a named skin, a render
    /// mode and the client state the browser posts back.
    /// </summary>
    public abstract partial class RadDataBoundControl : DataBoundControl, ISkinnableControl
    {
        [DefaultValue("")]
        public virtual string Skin
        {
            get { return (string)ViewState["Skin"] ?? string.Empty; }
            set { ViewState["Skin"] = value; }
        }

        [DefaultValue(RenderMode.Classic)]
        public virtual RenderMode RenderMode
        {
            get { return ViewState["RenderMode"] == null ? RenderMode.Classic : (RenderMode)ViewState["RenderMode"]; }
            set { ViewState["RenderMode"] = value; }
        }

        [Browsable(false)]
        public RenderMode ResolvedRenderMode
        {
            get { return SkinnedControlHelper.ResolveRenderMode(this, RenderMode); }
        }

        [DefaultValue(true)]
        public virtual bool EnableEmbeddedSkins
        {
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

        /// <summary>
        /// Whether the skin's stylesheet is also sent with a partial (AJAX) update, which cannot add
        /// links to the page header. Used by 063's job settings editor.
        /// </summary>
        [DefaultValue(false)]
        public virtual bool EnableAjaxSkinRendering
        {
            get { return ViewState["EnableAjaxSkinRendering"] != null && (bool)ViewState["EnableAjaxSkinRendering"]; }
            set { ViewState["EnableAjaxSkinRendering"] = value; }
        }

        /// <summary>The skin in effect: the one set, else the control's "Default" skin.</summary>
        protected internal string RuntimeSkin
        {
            get { return string.IsNullOrEmpty(Skin) ? "Default" : Skin; }
        }

        protected internal bool EmptySkin()
        {
            return !EnableEmbeddedSkins && string.IsNullOrEmpty(Skin);
        }

        /// <summary>Suffix of the skin's CSS classes, e.g. "_Default" for RadGrid_Default.</summary>
        protected internal virtual string GetSkinSuffix()
        {
            return "_" + RuntimeSkin;
        }

        protected string FormatCssClass(string baseClass, string userClass)
        {
            return SkinnedControlHelper.FormatCssClass(baseClass, userClass);
        }

        /// <summary>
        /// Applies the state the client posted; returns true when a change event must follow.
        /// </summary>
        protected virtual bool LoadClientState(Dictionary<string, object> clientState)
        {
            return false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (EnableEmbeddedSkins)
            {
                SkinRegistrar.RegisterSkinStyleSheet(this, RuntimeSkin);
            }
            ScriptManager scriptManager = Page == null ? null : ScriptManager.GetCurrent(Page);
            if (EnableEmbeddedSkins && EnableAjaxSkinRendering && scriptManager != null && scriptManager.IsInAsyncPostBack)
            {
                EmbeddedSkinAttribute attribute = SkinRegistrar.GetEmbeddedSkinAttribute(GetType(), RuntimeSkin);
                if (attribute != null)
                {
                    string url = Page.ClientScript.GetWebResourceUrl(attribute.ResourceType, attribute.CssResourceName);
                    ScriptManager.RegisterClientScriptBlock(this, typeof(RadDataBoundControl), "AjaxSkin:" + url,
                        "(function(){var l=document.createElement('link');l.rel='stylesheet';l.type='text/css';l.href='" + url + "';document.getElementsByTagName('head')[0].appendChild(l);})();", true);
                }
            }
        }
    }
}
