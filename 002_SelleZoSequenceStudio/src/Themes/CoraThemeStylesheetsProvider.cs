/*
 * Adds the Cora theme's custom workflow explorer palette, resolved under the current theme path,
 * as its only extra stylesheet.
 */
using System.Collections.Generic;
using System.IO;
using SelleZo.Sequence.Client.Web.Utils;


namespace SelleZo.Sequence.Studio.Themes
{
    internal class CoraThemeStylesheetsProvider : BaseThemeStylesheetsProvider
    {
        public override IEnumerable<string> GetWorkflowExplorerStylesheets()
        {
            yield return Path.Combine(PathUtil.ThemePath, "CustomWorkflowExplorerPallete.css");
        }
    }
}
