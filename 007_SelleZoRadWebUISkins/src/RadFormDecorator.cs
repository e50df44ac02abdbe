/*
 * Records the FormDecorator skin set as twenty-one attributes on an empty class, each naming
 * RadFormDecorator from SelleZo.Rad.Web.UI as its type. The class exists to carry these attributes
 * and has no fields, no methods and no constructor beyond the compiler's default one.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // Skin names are plain strings with no compile-time check, so a typo such as a wrong letter
    // case produces a new, distinct pair instead of an error. The names here match the twenty-one
    // used for DropDownList and Grid exactly.
    [EmbeddedSkin("FormDecorator", "Black", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Glow", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Material", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Metro", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Office2007", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Outlook", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Silk", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Simple", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Sunset", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Telerik", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Vista", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Web20", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Windows7", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    [EmbeddedSkin("FormDecorator", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadFormDecorator))]
    public class RadFormDecorator
    {
    }
}
