/*
 * Default theme behaviour: no extra workflow explorer stylesheets, which derived themes may
 * override.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Studio.Themes
{
    internal abstract class BaseThemeStylesheetsProvider : IThemeStylesheetsProvider
    {
        public virtual IEnumerable<string> GetWorkflowExplorerStylesheets()
        {
            return new List<string>(0);
        }
    }
}
