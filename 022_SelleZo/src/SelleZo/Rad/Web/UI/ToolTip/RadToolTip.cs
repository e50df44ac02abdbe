namespace SelleZo.Rad.Web.UI
{
    /// <summary>A tooltip shown next to its target control.</summary>
    [EmbeddedSkin("ToolTip")]
    public class RadToolTip : RadWebControl
    {
    }
}
