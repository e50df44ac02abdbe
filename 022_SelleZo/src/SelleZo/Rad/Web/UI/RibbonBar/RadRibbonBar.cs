namespace SelleZo.Rad.Web.UI
{
    /// <summary>A ribbon bar of tabs, groups and buttons.</summary>
    [EmbeddedSkin("RibbonBar")]
    public class RadRibbonBar : RadWebControl
    {
    }
}
