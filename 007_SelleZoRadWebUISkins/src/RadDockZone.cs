/*
 * Holds the same twenty Dock skin attributes as RadDockLayout on an empty class. The type argument
 * names RadDock in SelleZo.Rad.Web.UI, not this class.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // Each attribute is a triple of control name, skin name and type; the control name stays Dock
    // throughout and only the skin name varies. Reflection does not promise to return attributes
    // in source order, so nothing should rely on Black coming first.
    [EmbeddedSkin("Dock", "Black", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Glow", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Material", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Metro", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Silk", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Simple", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Vista", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Web20", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDock))]
    public class RadDockZone
    {
    }
}
