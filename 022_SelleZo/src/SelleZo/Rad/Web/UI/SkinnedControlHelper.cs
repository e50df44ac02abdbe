/*
 * Maps a requested render mode to one the control's type supports, using its rendering attributes
 * and, for Auto, the browser; it also merges built-in and user CSS classes without repeating a
 * class.
 */
using System;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// What skinned controls share: the render mode a control resolves to and its skin's CSS class.
    /// </summary>
    internal static class SkinnedControlHelper
    {
        public static RenderMode ResolveRenderMode(Control control, RenderMode renderMode)
        {
            Type type = control.GetType();
            // Auto picks Mobile for a mobile browser on an adaptive type, otherwise Lightweight or
            // Classic by the attribute; a missing page, request or browser counts as not mobile.
            if (renderMode == RenderMode.Auto)
            {
                Page page = control.Page;
                bool mobile = page != null && page.Request != null && page.Request.Browser != null && page.Request.Browser.IsMobileDevice;
                if (mobile && Attribute.IsDefined(type, typeof(AdaptiveRenderingAttribute)))
                {
                    return RenderMode.Mobile;
                }
                return Attribute.IsDefined(type, typeof(LightweightRenderingAttribute)) ? RenderMode.Lightweight : RenderMode.Classic;
            }
            // An explicit mode that the type lacks the attribute for drops to Classic, e.g.
            // Lightweight on a type without LightweightRendering; Classic itself is returned as
            // given.
            if (renderMode == RenderMode.Lightweight && !Attribute.IsDefined(type, typeof(LightweightRenderingAttribute)))
            {
                return RenderMode.Classic;
            }
            if (renderMode == RenderMode.Mobile && !Attribute.IsDefined(type, typeof(AdaptiveRenderingAttribute)))
            {
                return RenderMode.Classic;
            }
            return renderMode;
        }

        /// <summary>Joins a control's own CSS class with the user's, e.g. "rgRow myRow".</summary>
        public static string FormatCssClass(string baseClass, string userClass)
        {
            if (string.IsNullOrEmpty(userClass))
            {
                return baseClass;
            }
            // Padding both strings with spaces matches whole class names only: base rgRow with
            // user "a rgRow" returns "a rgRow", while user "rgRowX" gives "rgRow rgRowX".
            if ((" " + userClass + " ").Contains(" " + baseClass + " "))
            {
                return userClass;
            }
            return baseClass + " " + userClass;
        }
    }
}
