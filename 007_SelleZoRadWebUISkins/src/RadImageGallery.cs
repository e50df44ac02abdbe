namespace SelleZo.Rad.Web.UI.Skins
{
    // Registers the themes for the "ImageGallery" control name, one attribute per theme, with this
    // class as the owning type. This list carries the same 21 theme names as the image editor,
    // though in a slightly different order. Keep the two lists in step so both controls accept the
    // same theme names.
    [EmbeddedSkin("ImageGallery", "Black", typeof(RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "BlackMetroTouch", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Bootstrap", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Glow", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Material", typeof(RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "Metro", typeof(RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "MetroTouch", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Office2007", typeof(RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "Outlook", typeof(RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "Office2010Black", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Office2010Blue", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Office2010Silver", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Silk", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Simple", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Sunset", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Telerik", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Vista", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Web20", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "WebBlue", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Windows7", typeof(RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Sequence8", typeof(RadImageGallery))]
    public class RadImageGallery
    {
    }
}
