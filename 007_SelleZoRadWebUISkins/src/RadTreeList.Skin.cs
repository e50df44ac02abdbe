namespace SelleZo.Rad.Web.UI.Skins
{
    // This empty class only carries the attributes. Each one pairs the "TreeList" control key with
    // a skin name and the RadTreeList control type. The type named in each attribute is the
    // control in SelleZo.Rad.Web.UI, not this same-named class in the Skins namespace. A skin name
    // missing from this list is not registered for tree lists, so any new skin needs its own line
    // here.
    [EmbeddedSkin("TreeList", "Black", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Glow", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Material", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Metro", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Office2007", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Outlook", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Silk", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Simple", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Sunset", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Telerik", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Vista", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Web20", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Windows7", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    [EmbeddedSkin("TreeList", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadTreeList))]
    public class RadTreeList
    {
    }
}
