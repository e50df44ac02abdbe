namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control a skin manager gives its own skin, named by its ID.</summary>
    public class TargetControl
    {
    }
}
