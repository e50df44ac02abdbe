using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>A link of the design dialogs that works as a button (e.g. "Advanced settings").</summary>
    public class RadLinkButton : LinkLabel
    {
    }
}
