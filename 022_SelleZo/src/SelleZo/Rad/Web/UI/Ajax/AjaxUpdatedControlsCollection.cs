using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The controls an AJAX setting updates.</summary>
    public class AjaxUpdatedControlsCollection : Collection<AjaxUpdatedControl>
    {
    }
}
