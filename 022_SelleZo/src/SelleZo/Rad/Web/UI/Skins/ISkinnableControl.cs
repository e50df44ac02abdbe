namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A control styled by a named skin.
    /// </summary>
    public interface ISkinnableControl
    {
        string Skin { get; set; }

        bool EnableEmbeddedSkins { get; set; }

        /// <summary>Whether the control registers its client object with the page's script manager.</summary>
        bool RegisterWithScriptManager { get; set; }

        /// <summary>Whether the skin's stylesheet is also sent with a partial (AJAX) update.</summary>
        bool EnableAjaxSkinRendering { get; set; }
    }
}
