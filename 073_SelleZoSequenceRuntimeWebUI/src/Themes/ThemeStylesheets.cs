/*
 * Picks the list of stylesheet paths for a theme. The factory returns the Cora provider for the
 * name "Cora" in any casing and the Sequence provider for every other name. Both derive from a
 * base that yields one portal stylesheet under the theme path's Flowtime folder, named from an app
 * setting or "Portal". Cora adds its palette sheets for the portal and the workflow explorer;
 * Sequence adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using SelleZo.Sequence.Client.Web.Utils;

namespace SelleZo.Sequence.Runtime.Web.UI.Themes
{
    internal static class ThemeStyleSheetProviderFactory
    {
        public static IThemeStylesheetsProvider GetThemeStylesheetsProvider(string themeName)
        {
            // themeName must not be null, since Equals is called on it directly.
            if (themeName.Equals("Cora", StringComparison.OrdinalIgnoreCase))
            {
                return new CoraThemeStylesheetsProvider();
            }
            else
            {
                return new SequenceThemeStylesheetsProvider();
            }
        }
    }

    internal abstract class BaseThemeStylesheetsProvider : IThemeStylesheetsProvider
    {
        /// <summary>
        /// Read from app settings on every access. A missing key gives the prefix "Portal", so the
        /// sheet is {ThemePath}Flowtime/Portal.min.css.
        /// </summary>
        public string DefaultPortalPrefix => ConfigurationManager.AppSettings["SelleZo.Sequence.Runtime.Web.UI.Masters.Portal"] ?? "Portal";
        
        public virtual IEnumerable<string> GetPortalStylesheets()
        {
            yield return $"{PathUtil.ThemePath}Flowtime/{DefaultPortalPrefix}.min.css";
        }

        public virtual IEnumerable<string> GetWorkflowExplorerStylesheets()
        {
            // The base workflow explorer list is empty, and only Cora overrides it.
            return new List<string>();
        }
    }

    internal class CoraThemeStylesheetsProvider : BaseThemeStylesheetsProvider
    {
        public override IEnumerable<string> GetPortalStylesheets()
        {
            // Cora keeps the base portal sheet first and appends its palette after it.
            foreach (var style in base.GetPortalStylesheets())
            {
                yield return style;
            }
            yield return Path.Combine(PathUtil.ThemePath, "CustomPortalPallete.css");
        }

        public override IEnumerable<string> GetWorkflowExplorerStylesheets()
        {
            yield return Path.Combine(PathUtil.ThemePath, "CustomWorkflowExplorerPallete.css");
        }
    }

    internal class SequenceThemeStylesheetsProvider : BaseThemeStylesheetsProvider
    {
        public override IEnumerable<string> GetPortalStylesheets()
        {
            // Yields the base sheets unchanged, so this provider behaves like the base.
            foreach (var style in base.GetPortalStylesheets())
            {
                yield return style;
            }
        }
    }
}
