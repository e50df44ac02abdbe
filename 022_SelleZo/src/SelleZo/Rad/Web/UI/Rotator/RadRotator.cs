namespace SelleZo.Rad.Web.UI
{
    /// <summary>A rotator: the items of its data source shown one after another.</summary>
    [EmbeddedSkin("Rotator")]
    public class RadRotator : RadDataBoundControl
    {
    }
}
