namespace SelleZo.Rad.Web.UI.Skins
{
    // Every attribute registers one named skin under the "TreeView" key against the RadTreeView
    // control in SelleZo.Rad.Web.UI, not this empty Skins class. The list holds the same 21 names
    // as the tree list and tree map files. Adding a skin for tree views needs a new attribute here
    // with the exact same name string.
    [EmbeddedSkin("TreeView", "Black", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Glow", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Material", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Metro", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Office2007", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Outlook", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Silk", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Simple", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Sunset", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Telerik", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Vista", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Web20", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Windows7", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    [EmbeddedSkin("TreeView", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadTreeView))]
    public class RadTreeView
    {
    }
}
