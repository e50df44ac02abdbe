namespace SelleZo.Rad.Web.UI
{
    /// <summary>An organisational chart of the nodes of its data source.</summary>
    [EmbeddedSkin("OrgChart")]
    public class RadOrgChart : RadDataBoundControl
    {
    }
}
