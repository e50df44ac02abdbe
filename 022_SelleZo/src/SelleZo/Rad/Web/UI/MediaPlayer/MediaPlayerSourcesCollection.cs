using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The sources of a media player.</summary>
    public class MediaPlayerSourcesCollection : Collection<MediaPlayerSource>
    {
    }
}
