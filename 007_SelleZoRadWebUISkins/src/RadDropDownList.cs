/*
 * Registers twenty-one skins for the DropDownList control through attributes alone; the class body
 * is empty, so the attributes are all the class provides. The type argument names RadDropDownList
 * in SelleZo.Rad.Web.UI, which is a different type from this Skins class even though the short
 * names match.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // This is the full twenty-one-name list also used for Editor, Filter and Grid, which is the
    // Dock list plus Bootstrap. Adding a skin takes one more line with the same control name and
    // type. A repeated pair would add a second identical attribute, which the compiler accepts
    // because the attribute allows multiple uses.
    [EmbeddedSkin("DropDownList", "Black", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Glow", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Material", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Metro", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Silk", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Simple", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Vista", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Web20", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    [EmbeddedSkin("DropDownList", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDropDownList))]
    public class RadDropDownList
    {
    }
}
