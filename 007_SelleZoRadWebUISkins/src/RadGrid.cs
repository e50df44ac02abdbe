/*
 * Provides the Grid skin registrations: twenty-one EmbeddedSkin attributes on an empty class, all
 * naming RadGrid from SelleZo.Rad.Web.UI as the type.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // Reflection sees one attribute instance per line. Asking this type for its EmbeddedSkin
    // attributes therefore returns twenty-one objects, one for each skin name listed below.
    [EmbeddedSkin("Grid", "Black", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Glow", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Material", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Metro", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Office2007", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Outlook", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Silk", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Simple", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Sunset", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Telerik", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Vista", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Web20", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Windows7", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    [EmbeddedSkin("Grid", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadGrid))]
    public class RadGrid
    {
    }
}
