namespace SelleZo.Rad.Web.UI.Skins
{
    // Registers the themes for the "ImageGallery" control name, one attribute per theme, with the image gallery
    // control as the owning type. This list carries the same 21 theme names as the image editor,
    // though in a slightly different order. Keep the two lists in step so both controls accept the
    // same theme names.
    [EmbeddedSkin("ImageGallery", "Black", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Glow", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Material", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "Metro", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Office2007", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "Outlook", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
	[EmbeddedSkin("ImageGallery", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Silk", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Simple", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Sunset", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Telerik", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Vista", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Web20", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Windows7", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    [EmbeddedSkin("ImageGallery", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadImageGallery))]
    public class RadImageGallery
    {
    }
}
