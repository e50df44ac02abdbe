namespace SelleZo.Rad.Web.UI
{
    /// <summary>Which fields of a tile list's records make its tiles.</summary>
    public class TileListBinding
    {
    }
}
