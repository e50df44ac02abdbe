using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Adds the AJAX settings of a content page or user control to the page's AJAX manager.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadAjaxManagerProxy : Control
    {
        private readonly AjaxSettingsCollection ajaxSettings = new AjaxSettingsCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AjaxSettingsCollection AjaxSettings
        {
            get { return ajaxSettings; }
        }
    }
}
