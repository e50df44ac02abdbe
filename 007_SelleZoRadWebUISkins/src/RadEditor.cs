/*
 * Declares the Editor skin set a second time, on a class of its own. It has the same twenty-one
 * names as EditorToolsBase, but uses the RadEditor type from SelleZo.Rad.Web.UI instead of
 * UserControlResources.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The control name Editor and the skin names match EditorToolsBase line for line, so the two
    // classes differ only in the type argument. Keeping the two name lists in step means neither
    // class offers a skin that the other lacks.
    [EmbeddedSkin("Editor", "Black", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Glow", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Material", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Metro", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Office2007", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Outlook", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Silk", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Simple", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Sunset", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Telerik", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Vista", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Web20", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Windows7", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    [EmbeddedSkin("Editor", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadEditor))]
    public class RadEditor
    {
    }
}
