namespace SelleZo.Rad.Web.Design
{
    /// <summary>The tile list wizard's page that adds and removes tiles: the tile list's groups of tiles.</summary>
    public class TileListAddRemoveTilesPage : ComponentPropertyPage
    {
        protected override string PropertyName
        {
            get { return "Groups"; }
        }
    }
}
