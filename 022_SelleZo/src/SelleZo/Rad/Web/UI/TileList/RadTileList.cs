namespace SelleZo.Rad.Web.UI
{
    /// <summary>A list of tiles, made in markup or from its data source.</summary>
    [EmbeddedSkin("TileList")]
    public class RadTileList : RadDataBoundControl
    {
    }
}
