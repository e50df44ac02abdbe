namespace SelleZo.Rad.Web.UI
{
    /// <summary>A menu of items rendered as nested lists.</summary>
    [EmbeddedSkin("Menu")]
    public class RadMenu : RadWebControl
    {
    }
}
