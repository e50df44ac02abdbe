namespace SelleZo.Rad.Web.UI
{
    /// <summary>A player of audio and video sources.</summary>
    [EmbeddedSkin("MediaPlayer")]
    public class RadMediaPlayer : RadWebControl
    {
    }
}
