using System.ComponentModel;

namespace SelleZo.Rad.Web.UI.ODataSource.Filters
{
    /// <summary>An entry naming a field of an OData model.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class EntryBase
    {
        [DefaultValue("")]
        public string FieldName { get; set; } = string.Empty;
    }
}
