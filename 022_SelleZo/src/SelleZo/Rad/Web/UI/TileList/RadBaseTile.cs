using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The size of a tile (small: a square).</summary>
    public enum TileShape
    {
        Small
    }

    /// <summary>The base of the tiles of a tile list (text, image, icon, live and template tiles).</summary>
    public abstract class RadBaseTile : RadWebControl
    {
        [DefaultValue(TileShape.Small)]
        public virtual TileShape Shape
        {
            get { return GetViewStateValue("Shape", TileShape.Small); }
            set { ViewState["Shape"] = value; }
        }
    }
}
