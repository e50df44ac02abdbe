namespace SelleZo.Rad.Web.UI
{
    /// <summary>A bar of buttons sharing the page on social networks.</summary>
    [EmbeddedSkin("SocialShare")]
    public class RadSocialShare : RadWebControl
    {
    }
}
