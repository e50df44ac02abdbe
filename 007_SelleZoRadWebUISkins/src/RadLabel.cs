/*
 * Registers 21 theme names for the control name "Label", one EmbeddedSkin attribute per theme. The
 * owning type is the fully qualified label control in SelleZo.Rad.Web.UI, so nothing in the empty
 * class below is used.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The order matches the "Input" lists, with Outlook between Office2007 and the Office2010
    // themes. Each of the 21 names appears once, spelled exactly as in the other files. A new
    // theme needs its own attribute with the same "Label" string and owning type.
    [EmbeddedSkin("Label", "Black", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Glow", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Material", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Metro", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Office2007", typeof(SelleZo.Rad.Web.UI.RadLabel))]
	[EmbeddedSkin("Label", "Outlook", typeof(SelleZo.Rad.Web.UI.RadLabel))]
	[EmbeddedSkin("Label", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Silk", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Simple", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Sunset", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Telerik", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Vista", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Web20", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Windows7", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    [EmbeddedSkin("Label", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadLabel))]
    public class RadLabel
    {
    }
}
