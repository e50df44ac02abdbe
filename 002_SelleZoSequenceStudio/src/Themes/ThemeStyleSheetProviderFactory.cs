/*
 * Chooses the stylesheet provider for a theme name. Cora in any letter case gets the Cora provider
 * and every other name gets the default one. A null name throws.
 */
using System;

namespace SelleZo.Sequence.Studio.Themes
{
    internal static class ThemeStyleSheetProviderFactory
    {
        public static IThemeStylesheetsProvider GetThemeStylesheetsProvider(string themeName)
        {
            if (themeName.Equals("Cora", StringComparison.OrdinalIgnoreCase))
            {
                return new CoraThemeStylesheetsProvider();
            }
            return new SequenceThemeStylesheetsProvider();
        }
    }
}
