using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>One source of a media player (the designer's collection editor creates them).</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MediaPlayerSource
    {
    }
}
