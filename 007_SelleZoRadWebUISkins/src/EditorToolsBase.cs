/*
 * Declares an empty class whose only content is metadata: twenty-one EmbeddedSkin attributes, each
 * pairing the control name Editor with one skin name and a type. The class has no members, so code
 * that wants these pairings has to read the attributes through reflection on this type. Nothing
 * here runs at construction.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The type argument is fully qualified, so it resolves to UserControlResources in
    // SelleZo.Rad.Web.UI, not to the class of the same name in this Skins namespace. The attribute
    // can be stacked here only because its declaration allows multiple uses.
    [EmbeddedSkin("Editor", "Black", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Bootstrap", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Glow", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Material", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Metro", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "MetroTouch", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Office2007", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Office2010Black", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Outlook", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Silk", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Simple", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Sunset", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Telerik", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Vista", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Web20", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "WebBlue", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Windows7", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    [EmbeddedSkin("Editor", "Sequence8", typeof(SelleZo.Rad.Web.UI.UserControlResources))]
    public class EditorToolsBase
    {
    }
}
