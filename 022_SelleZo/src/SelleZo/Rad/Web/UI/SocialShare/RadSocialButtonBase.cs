namespace SelleZo.Rad.Web.UI
{
    /// <summary>A button of a social share bar, sharing on the network its type names.</summary>
    public class RadSocialButtonBase
    {
    }
}
