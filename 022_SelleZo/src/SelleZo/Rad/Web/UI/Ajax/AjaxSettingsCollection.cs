using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The AJAX settings of an AJAX manager or proxy.</summary>
    public class AjaxSettingsCollection : Collection<AjaxSetting>
    {
    }
}
