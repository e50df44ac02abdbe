/*
 * Registers 21 embedded skins under the "Window" key through attributes on an empty class. Each
 * attribute names RadWindowBase from SelleZo.Rad.Web.UI rather than a concrete window control, and
 * this Skins class reuses that base name.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The names and their order match the 21 in the tree list, tree map, tree view and wizard
    // files. Each name string must exactly match the name a page selects, and a skin left out here
    // is not registered for windows.
    [EmbeddedSkin("Window", "Black", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Glow", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Material", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Metro", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Office2007", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Outlook", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Silk", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Simple", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Sunset", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Telerik", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Vista", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Web20", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Windows7", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    [EmbeddedSkin("Window", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadWindowBase))]
    public class RadWindowBase
    {
    }
}
