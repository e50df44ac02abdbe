/*
 * Attaches twenty-one skin attributes to an empty class for the image button. It uses the control
 * name Button rather than ImageButton, and the RadImageButton type from SelleZo.Rad.Web.UI.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // Button is the first argument on every line, so these pairs share that control name with any
    // other class that registers Button skins, while the type argument keeps them tied to
    // RadImageButton. The skin names follow the shared twenty-one-name list.
    [EmbeddedSkin("Button", "Black", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Glow", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Material", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Metro", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Office2007", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Outlook", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Silk", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Simple", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Sunset", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Telerik", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Vista", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Web20", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Windows7", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    [EmbeddedSkin("Button", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadImageButton))]
    public class RadImageButton
    {
    }
}
