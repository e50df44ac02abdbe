/*
 * Exposes a stylesheet manager control and a switch for combining its stylesheets.
 */
using System.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    internal interface IRadStyleSheetManagerAdapter
    {
        bool EnableStyleSheetCombine { get; set; }

        Control StyleSheetManager { get; }
    }
}
