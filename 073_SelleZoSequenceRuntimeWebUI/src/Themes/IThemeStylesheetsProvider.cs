/*
 * Supplies stylesheet lists for two areas: the portal and the workflow explorer.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Runtime.Web.UI.Themes
{
    internal interface IThemeStylesheetsProvider
    {
        IEnumerable<string> GetPortalStylesheets();
        IEnumerable<string> GetWorkflowExplorerStylesheets();
    }
}
