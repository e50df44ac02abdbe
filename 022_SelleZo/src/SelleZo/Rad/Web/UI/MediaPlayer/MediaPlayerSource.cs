namespace SelleZo.Rad.Web.UI
{
    /// <summary>One source of a media player: a file and its type.</summary>
    public class MediaPlayerSource
    {
    }
}
