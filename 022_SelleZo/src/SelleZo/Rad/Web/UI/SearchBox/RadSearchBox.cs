namespace SelleZo.Rad.Web.UI
{
    /// <summary>A search box that offers the matching entries of its data source as the user types.</summary>
    [EmbeddedSkin("SearchBox")]
    public class RadSearchBox : RadDataBoundControl
    {
    }
}
