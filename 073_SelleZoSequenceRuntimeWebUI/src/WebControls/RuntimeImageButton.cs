using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Runtime.Web.UI.WebControls
{
    /// <summary>
    /// The portal's image button (the pager's first, previous, next and last buttons); its look
    /// comes from the CSS classes the pager adds.
    /// </summary>
    public class RuntimeImageButton : ImageButton
    {
    }
}
