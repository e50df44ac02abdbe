/*
 * Groups seven tile bindings, one shared by all kinds and one per kind of tile, each created with
 * the object and exposed read-only, so markup and the designer fill the existing instances.
 * ExpandableObjectConverter lets the property grid open these objects and show their members.
 */
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a tile list makes each kind of tile of its records: one binding per kind, and one all kinds share.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TileListBinding
    {
        /// <summary>
        /// The fields are readonly and never null, so callers need no null check; a binding can
        /// only be changed, never replaced.
        /// </summary>
        private readonly TileBinding commonTileBinding = new TileBinding();
        private readonly TileBinding textTileBinding = new TileBinding();
        private readonly TileBinding imageTileBinding = new TileBinding();
        private readonly TileBinding imageAndTextTileBinding = new TileBinding();
        private readonly TileBinding iconTileBinding = new TileBinding();
        private readonly TileBinding contentTemplateTileBinding = new TileBinding();
        private readonly TileBinding liveTileBinding = new TileBinding();

        /// <summary>
        /// InnerProperty persists each binding as a nested tag inside the tile list binding's
        /// markup.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TileBinding CommonTileBinding
        {
            get { return commonTileBinding; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TileBinding TextTileBinding
        {
            get { return textTileBinding; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TileBinding ImageTileBinding
        {
            get { return imageTileBinding; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TileBinding ImageAndTextTileBinding
        {
            get { return imageAndTextTileBinding; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TileBinding IconTileBinding
        {
            get { return iconTileBinding; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TileBinding ContentTemplateTileBinding
        {
            get { return contentTemplateTileBinding; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TileBinding LiveTileBinding
        {
            get { return liveTileBinding; }
        }
    }

    /// <summary>The binding of one kind of tile (its fields are set in the designer's property grid).</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TileBinding
    {
    }
}
