namespace SelleZo.Rad.Web.UI
{
    /// <summary>Sets the skin of the page's controls, optionally letting the user choose it.</summary>
    public class RadSkinManager : RadWebControl
    {
    }
}
