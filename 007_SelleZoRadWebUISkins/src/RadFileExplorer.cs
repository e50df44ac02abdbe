/*
 * Attaches twenty-one FileExplorer skin attributes to an empty class, making the skin names and
 * the RadFileExplorer type from SelleZo.Rad.Web.UI available as metadata. They can be reached only
 * by reflection over this type; the class defines no state or behaviour of its own.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // Each attribute takes three constructor arguments in a fixed order: control name, skin name,
    // type. Swapping the first two would still compile because both are strings, so a misplaced
    // name would show up only where the attributes are read.
    [EmbeddedSkin("FileExplorer", "Black", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Glow", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Material", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Metro", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Office2007", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Outlook", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Silk", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Simple", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Sunset", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Telerik", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Vista", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Web20", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Windows7", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    [EmbeddedSkin("FileExplorer", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadFileExplorer))]
    public class RadFileExplorer
    {
    }
}
