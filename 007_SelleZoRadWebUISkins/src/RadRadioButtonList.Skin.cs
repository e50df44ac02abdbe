/*
 * Registers 21 embedded skins for radio button lists, one attribute per skin on an empty class in
 * the Skins namespace. Each attribute pairs the "RadioButtonList" key with a skin name and the
 * RadRadioButtonList control type from SelleZo.Rad.Web.UI. That control type is a different type
 * from this same-named class.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // These are the same 21 names the tree list, tree view and wizard files use. The only
    // difference is that Outlook comes before the Office2010 lines. A skin left out of this list
    // is not registered for this control, so a new skin needs its own attribute with the exact
    // same name string.
    [EmbeddedSkin("RadioButtonList", "Black", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Glow", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Material", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Metro", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Office2007", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Outlook", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Silk", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Simple", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Sunset", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Telerik", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Vista", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Web20", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Windows7", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    [EmbeddedSkin("RadioButtonList", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadRadioButtonList))]
    public class RadRadioButtonList
    {
    }
}
