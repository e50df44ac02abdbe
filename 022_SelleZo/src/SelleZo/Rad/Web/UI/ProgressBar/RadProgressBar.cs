namespace SelleZo.Rad.Web.UI
{
    /// <summary>A bar that shows progress.</summary>
    public class RadProgressBar : RadWebControl
    {
    }
}
