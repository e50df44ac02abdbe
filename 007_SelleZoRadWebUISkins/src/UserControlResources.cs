/*
 * Holds the Widgets skin set: twenty-one EmbeddedSkin attributes on an empty class, each naming
 * UserControlResources from SelleZo.Rad.Web.UI. EditorToolsBase uses that same type for its Editor
 * skins. This Skins-namespace class and that type share a short name but are distinct types.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The fully qualified typeof is what keeps this reference pointing outward; an unqualified
    // UserControlResources written here would bind to this Skins class itself. The control name
    // Widgets separates these pairs from the Editor pairs that name the same type.
    [EmbeddedSkin("Widgets", "Black", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Bootstrap", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Glow", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Material", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Metro", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "MetroTouch", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Office2007", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Office2010Black", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Outlook", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Silk", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Simple", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Sunset", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Telerik", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Vista", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Web20", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "WebBlue", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Windows7", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Widgets", "Sequence8", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    public class UserControlResources
    {
    }
}
