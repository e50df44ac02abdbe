/*
 * Declares, in each of the two style sheet manager adapter classes, the read-only style sheet
 * manager field it holds.
 */
namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    using SelleZo.Rad.Web.UI;

    internal partial class RadStyleSheetManagerV7Adapter
    {
        private readonly RadStyleSheetManager styleSheetManager;
    }

    internal partial class RadStyleSheetManagerV8Adapter
    {
        private readonly RadStyleSheetManager styleSheetManager;
    }
}
