namespace SelleZo.Rad.Web.UI
{
    /// <summary>A panel bar: items that expand to show their child items or their content.</summary>
    [EmbeddedSkin("PanelBar")]
    public class RadPanelBar : RadWebControl
    {
    }
}
