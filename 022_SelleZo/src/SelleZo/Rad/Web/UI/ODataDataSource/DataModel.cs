using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI.ODataSource
{
    /// <summary>A model of an OData data source: an entity set of the service and the fields read from it.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DataModel
    {
        private readonly List<DataModelField> fields = new List<DataModelField>();

        /// <summary>The entity set's name, by which controls name the model (DataModelID).</summary>
        [DefaultValue("")]
        public string ModelID { get; set; } = string.Empty;

        /// <summary>The entity set of the service the model is read from.</summary>
        [DefaultValue("")]
        public string Set { get; set; } = string.Empty;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<DataModelField> Fields
        {
            get { return fields; }
        }
    }

    /// <summary>A field of a data model.</summary>
    public class DataModelField : Filters.EntryBase
    {
    }

    /// <summary>The models of an OData data source.</summary>
    public class DataModelCollection : List<DataModel>
    {
        /// <summary>Whether any model is defined.</summary>
        public bool HasModels()
        {
            return Count > 0;
        }
    }
}
