namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Each attribute ties one theme name to this class under the control name "ImageEditor". A
    /// control can only look up and apply a stylesheet for a theme listed here, so adding a theme
    /// means adding a matching attribute. The theme string must match the requested name exactly,
    /// in the same spelling as the other controls use.
    /// </summary>
    [EmbeddedSkin("ImageEditor", "Black", typeof(RadImageEditor))]
	[EmbeddedSkin("ImageEditor", "BlackMetroTouch", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Bootstrap", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Glow", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Material", typeof(RadImageEditor))]
	[EmbeddedSkin("ImageEditor", "Metro", typeof(RadImageEditor))]
	[EmbeddedSkin("ImageEditor", "MetroTouch", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Office2007", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Office2010Black", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Office2010Blue", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Office2010Silver", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Outlook", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Silk", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Simple", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Sunset", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Telerik", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Vista", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Web20", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "WebBlue", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Windows7", typeof(RadImageEditor))]
    [EmbeddedSkin("ImageEditor", "Sequence8", typeof(RadImageEditor))]
    public class RadImageEditor
    {
    }
}
