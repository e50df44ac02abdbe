/*
 * Lists twenty-one skins for the Filter control as EmbeddedSkin attributes on a class with no
 * members, each pointing at RadFilter in SelleZo.Rad.Web.UI.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // Only the middle argument changes from line to line; the control name Filter and the type
    // stay fixed. The typeof argument is resolved at compile time, so renaming or moving RadFilter
    // breaks the build here instead of failing at run time.
    [EmbeddedSkin("Filter", "Black", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Glow", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Material", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Metro", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Office2007", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Outlook", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Silk", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Simple", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Sunset", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Telerik", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Vista", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Web20", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Windows7", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    [EmbeddedSkin("Filter", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadFilter))]
    public class RadFilter
    {
    }
}
