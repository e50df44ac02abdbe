namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes under the control name "MediaPlayer", with this class as the owning
    /// type. Each theme added to the shared set needs its own attribute here, because only
    /// registered names are looked up. The theme strings must match exactly what other controls
    /// use, or a page-wide theme name would not apply here.
    /// </summary>
    [EmbeddedSkin("MediaPlayer", "Black", typeof(RadMediaPlayer))]
	[EmbeddedSkin("MediaPlayer", "BlackMetroTouch", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Bootstrap", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Glow", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Material", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Metro", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "MetroTouch", typeof(RadMediaPlayer))]
	[EmbeddedSkin("MediaPlayer", "Office2007", typeof(RadMediaPlayer))]
	[EmbeddedSkin("MediaPlayer", "Office2010Black", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Office2010Blue", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Office2010Silver", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Outlook", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Silk", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Simple", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Sunset", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Telerik", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Vista", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Web20", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "WebBlue", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Windows7", typeof(RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Sequence8", typeof(RadMediaPlayer))]
    public class RadMediaPlayer
    {
    }
}
