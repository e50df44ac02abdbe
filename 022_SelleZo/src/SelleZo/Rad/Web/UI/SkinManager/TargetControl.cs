using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control a skin manager gives its own skin, named by its ID.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TargetControl
    {
        [DefaultValue("")]
        public string ControlID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Skin { get; set; } = string.Empty;
    }

    /// <summary>The controls a skin manager skins on their own.</summary>
    public class TargetControlCollection : Collection<TargetControl>
    {
    }
}
