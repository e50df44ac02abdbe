/*
 * Registers 21 theme names for the control name "Input", each as one EmbeddedSkin attribute whose
 * owning type is the input control in SelleZo.Rad.Web.UI. The empty class exists only to carry
 * these attributes.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // RadInputManager repeats this list under the same "Input" name, in the same order, with
    // Office2007 and Outlook ahead of the three Office2010 themes. A theme added, removed or
    // respelled here needs the same change there, or the two owning types register different sets.
    // Each theme string appears exactly once.
    [EmbeddedSkin("Input", "Black", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Glow", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Material", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Metro", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
	[EmbeddedSkin("Input", "Office2007", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
	[EmbeddedSkin("Input", "Outlook", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Silk", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Simple", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Sunset", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Telerik", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Vista", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Web20", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Windows7", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    [EmbeddedSkin("Input", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadInputControl))]
    public class RadInputControl
    {
    }
}
