namespace SelleZo.Rad.Web.UI
{
    /// <summary>Where a slider's track stands relative to its items.</summary>
    public enum SliderTrackPosition
    {
    }
}
