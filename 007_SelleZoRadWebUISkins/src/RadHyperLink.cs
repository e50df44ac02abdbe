/*
 * Registers twenty-one skins for RadHyperLink from SelleZo.Rad.Web.UI through attributes on an
 * empty class. Its skin set differs from the shared list used by the other classes: it adds
 * Forest, Hay, Transparent and one further name, and leaves out BlackMetroTouch, Glow, Material
 * and Silk.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // Because the set differs, a skin that is valid for Grid or Editor, such as Glow, has no
    // attribute here. Copying lines from another class would therefore not reproduce this list.
    [EmbeddedSkin("HyperLink", "Black", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("Label", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Forest", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Hay", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Metro", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Office2007", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Outlook", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Simple", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Sitefinity", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Sunset", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Telerik", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Transparent", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Vista", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Web20", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Windows7", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    [EmbeddedSkin("HyperLink", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadHyperLink))]
    public class RadHyperLink
    {
    }
}
