using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>One AJAX setting: the control that starts a request and the controls it updates.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AjaxSetting
    {
        private readonly AjaxUpdatedControlsCollection updatedControls = new AjaxUpdatedControlsCollection();

        /// <summary>The ID of the control whose postbacks become AJAX requests.</summary>
        [DefaultValue("")]
        public string AjaxControlID { get; set; } = string.Empty;

        /// <summary>The controls the request updates.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AjaxUpdatedControlsCollection UpdatedControls
        {
            get { return updatedControls; }
        }
    }
}
