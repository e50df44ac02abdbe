namespace SelleZo.Rad.Web.UI
{
    /// <summary>A pane that slides out of a sliding zone.</summary>
    public class RadSlidingPane : RadWebControl
    {
    }
}
