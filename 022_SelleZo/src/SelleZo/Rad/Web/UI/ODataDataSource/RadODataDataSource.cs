using System.ComponentModel;
using System.Web.UI;
using SelleZo.Rad.Web.UI.ODataSource;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A data source reading the entity sets of an OData service, as the models of its schema.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadODataDataSource : RadWebControl
    {
        private readonly DataModelCollection schema = new DataModelCollection();
        private readonly ODataSourceTransport transport = new ODataSourceTransport();

        /// <summary>The models read from the service.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataModelCollection Schema
        {
            get { return schema; }
        }

        /// <summary>The service's address and answer format.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ODataSourceTransport Transport
        {
            get { return transport; }
        }
    }
}
