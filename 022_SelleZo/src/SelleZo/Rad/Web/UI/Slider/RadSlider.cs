namespace SelleZo.Rad.Web.UI
{
    /// <summary>A slider selecting a value or a range on a track.</summary>
    [EmbeddedSkin("Slider")]
    public class RadSlider : RadWebControl
    {
    }
}
