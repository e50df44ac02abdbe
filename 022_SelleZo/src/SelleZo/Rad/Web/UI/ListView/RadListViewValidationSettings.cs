using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Which commands of a list view validate its editors, and in which validation group.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RadListViewValidationSettings
    {
        [DefaultValue(false)]
        public bool EnableValidation { get; set; }

        [DefaultValue("")]
        public string ValidationGroup { get; set; } = string.Empty;

        public string[] CommandsToValidate { get; set; } = new string[0];
    }
}
