using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A list of tiles, made in markup or from its data source.</summary>
    [EmbeddedSkin("TileList")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadTileList : RadDataBoundControl
    {
        private TileListBinding dataBindings = new TileListBinding();

        /// <summary>How the tiles are made of the records.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TileListBinding DataBindings
        {
            get { return dataBindings; }
            set { dataBindings = value ?? new TileListBinding(); }
        }
    }
}
