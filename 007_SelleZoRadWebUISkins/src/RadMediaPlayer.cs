namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes under the control name "MediaPlayer", with the media player control as the owning
    /// type. Each theme added to the shared set needs its own attribute here, because only
    /// registered names are looked up. The theme strings must match exactly what other controls
    /// use, or a page-wide theme name would not apply here.
    /// </summary>
    [EmbeddedSkin("MediaPlayer", "Black", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
	[EmbeddedSkin("MediaPlayer", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Glow", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Material", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Metro", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
	[EmbeddedSkin("MediaPlayer", "Office2007", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
	[EmbeddedSkin("MediaPlayer", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Outlook", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Silk", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Simple", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Sunset", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Telerik", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Vista", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Web20", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Windows7", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    [EmbeddedSkin("MediaPlayer", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadMediaPlayer))]
    public class RadMediaPlayer
    {
    }
}
