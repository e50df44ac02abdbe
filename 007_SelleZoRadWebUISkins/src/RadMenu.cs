/*
 * Registers 21 theme names for the control name "Menu", one EmbeddedSkin attribute per theme. The
 * owning type is the fully qualified menu control in SelleZo.Rad.Web.UI. The empty class exists
 * only to hold the attributes.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // Each of the 21 names appears once, with Outlook after Office2010Silver as in the gauge and
    // map files. Adding a theme means adding one attribute with the same "Menu" string and the
    // same qualified typeof. Otherwise that theme is not registered for this control, even where
    // other control names list it.
    [EmbeddedSkin("Menu", "Black", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Glow", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Material", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Metro", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadMenu))]
	[EmbeddedSkin("Menu", "Office2007", typeof(SelleZo.Rad.Web.UI.RadMenu))]
	[EmbeddedSkin("Menu", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Outlook", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Silk", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Simple", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Sunset", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Telerik", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Vista", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Web20", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Windows7", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    [EmbeddedSkin("Menu", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadMenu))]
    public class RadMenu
    {
    }
}
