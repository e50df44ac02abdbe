using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A kind of resource appointments use (rooms, people, ...), read from its own data source.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ResourceType
    {
        /// <summary>The kind's name, unique among a scheduler's resource types.</summary>
        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        /// <summary>The ID of the data source the resources of the kind are read from.</summary>
        [DefaultValue("")]
        public string DataSourceID { get; set; } = string.Empty;
    }
}
