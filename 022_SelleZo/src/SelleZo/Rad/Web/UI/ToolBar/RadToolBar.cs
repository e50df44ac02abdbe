namespace SelleZo.Rad.Web.UI
{
    /// <summary>A toolbar of buttons, drop-downs and split buttons.</summary>
    [EmbeddedSkin("ToolBar")]
    public class RadToolBar : RadWebControl
    {
    }
}
