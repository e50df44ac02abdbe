using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A scheduler: appointments from its data source shown in day, week, month and other views.</summary>
    [EmbeddedSkin("Scheduler")]
    public class RadScheduler : RadDataBoundControl
    {
    }
}
