namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes for the "LightBox" control name with the light box control as the owning type. The
    /// set matches the other controls here: 21 theme names, from "Black" through "Sequence8". A
    /// theme missing from this list could not be looked up for the lightbox, even where other
    /// controls support it.
    /// </summary>
    [EmbeddedSkin("LightBox", "Black", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
	[EmbeddedSkin("LightBox", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Glow", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Material", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Metro", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
	[EmbeddedSkin("LightBox", "Office2007", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
	[EmbeddedSkin("LightBox", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Outlook", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Silk", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Simple", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Sunset", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Telerik", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Vista", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Web20", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Windows7", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    [EmbeddedSkin("LightBox", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadLightBox))]
    public class RadLightBox
    {
    }
}
