namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Each attribute ties one theme name to the image editor under the control name "ImageEditor". A
    /// control can only look up and apply a stylesheet for a theme listed here, so adding a theme
    /// means adding a matching attribute. The theme string must match the requested name exactly,
    /// in the same spelling as the other controls use.
    /// </summary>
    [EmbeddedSkin("ImageEditor", "Black", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
	[EmbeddedSkin("ImageEditor", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Glow", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Material", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
	[EmbeddedSkin("ImageEditor", "Metro", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
	[EmbeddedSkin("ImageEditor", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Office2007", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Outlook", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Silk", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Simple", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Sunset", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Telerik", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Vista", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Web20", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Windows7", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadImageEditor))]
    public class RadImageEditor
    {
    }
}
