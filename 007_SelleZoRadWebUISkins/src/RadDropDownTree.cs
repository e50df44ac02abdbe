/*
 * Ties twenty-one skin names to the DropDownTree control through EmbeddedSkin attributes on a
 * class with no members. Whatever consumes these pairs reads them from this type's metadata. The
 * third argument of each attribute points at RadDropDownTree in the parent SelleZo.Rad.Web.UI
 * namespace.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // For example, the Metro line carries the triple (DropDownTree, Metro, RadDropDownTree), and
    // every other line differs from it only in the middle string. The other names are in
    // alphabetical order, but Sequence8 comes last, after Windows7.
    [EmbeddedSkin("DropDownTree", "Black", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Glow", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Material", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Metro", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Silk", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Simple", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Vista", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Web20", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    [EmbeddedSkin("DropDownTree", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDropDownTree))]
    public class RadDropDownTree
    {
    }
}
