namespace SelleZo.Rad.Web.UI
{
    /// <summary>A strip of tabs, optionally switching the page views of a multi page.</summary>
    [EmbeddedSkin("TabStrip")]
    public class RadTabStrip : RadWebControl
    {
    }
}
