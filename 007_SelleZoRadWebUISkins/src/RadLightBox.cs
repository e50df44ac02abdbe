namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes for the "LightBox" control name with this class as the owning type. The
    /// set matches the other controls here: 21 theme names, from "Black" through "Sequence8". A
    /// theme missing from this list could not be looked up for the lightbox, even where other
    /// controls support it.
    /// </summary>
    [EmbeddedSkin("LightBox", "Black", typeof(RadLightBox))]
	[EmbeddedSkin("LightBox", "BlackMetroTouch", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Bootstrap", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Glow", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Material", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Metro", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "MetroTouch", typeof(RadLightBox))]
	[EmbeddedSkin("LightBox", "Office2007", typeof(RadLightBox))]
	[EmbeddedSkin("LightBox", "Office2010Black", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Office2010Blue", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Office2010Silver", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Outlook", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Silk", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Simple", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Sunset", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Telerik", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Vista", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Web20", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "WebBlue", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Windows7", typeof(RadLightBox))]
    [EmbeddedSkin("LightBox", "Sequence8", typeof(RadLightBox))]
    public class RadLightBox
    {
    }
}
