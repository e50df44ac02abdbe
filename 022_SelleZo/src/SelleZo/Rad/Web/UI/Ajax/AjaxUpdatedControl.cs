using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control an AJAX setting updates, with the loading panel shown over it.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AjaxUpdatedControl
    {
        /// <summary>The ID of the updated control.</summary>
        [DefaultValue("")]
        public string ControlID { get; set; } = string.Empty;

        /// <summary>The ID of the loading panel shown over the control during the request; none when empty.</summary>
        [DefaultValue("")]
        public string LoadingPanelID { get; set; } = string.Empty;

        /// <summary>The designer site of the manager the setting belongs to, through which design-time editors find the page's controls.</summary>
        [Browsable(false)]
        public ISite Site { get; set; }
    }
}
