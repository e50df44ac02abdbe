/*
 * Supplies the list of stylesheet paths that a theme provides for the workflow explorer.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Studio.Themes
{
    interface IThemeStylesheetsProvider
    {
        IEnumerable<string> GetWorkflowExplorerStylesheets();
    }
}
