namespace SelleZo.Rad.Web.UI
{
    /// <summary>The area that shows the progress of an upload.</summary>
    [EmbeddedSkin("Upload")]
    public class RadProgressArea : RadWebControl
    {
    }
}
