namespace SelleZo.Rad.Web.UI
{
    /// <summary>A pivot grid: the records of its data source summed up by row and column fields.</summary>
    [EmbeddedSkin("PivotGrid")]
    public class RadPivotGrid : RadDataBoundControl
    {
    }
}
