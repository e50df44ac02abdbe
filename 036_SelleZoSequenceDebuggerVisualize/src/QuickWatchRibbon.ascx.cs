using SelleZo.Sequence.Design.Web.UI.Common.UserControls;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI
{
    public partial class QuickWatchRibbon : Ribbon
    {
    }
}
