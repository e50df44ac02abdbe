using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control whose state a persistence manager saves and loads, named by its ID.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PersistenceSetting
    {
        [DefaultValue("")]
        public string ControlID { get; set; } = string.Empty;
    }
}
