namespace SelleZo.Rad.Web.UI.Skins
{
    // This class declares no members and exists only to hold the attributes. Each attribute
    // registers one skin under the "TreeMap" key for the RadTreeMap control type in
    // SelleZo.Rad.Web.UI, not for this class. Skin names must match the names used for the other
    // controls, since a page picks a theme by that string.
    [EmbeddedSkin("TreeMap", "Black", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Glow", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Material", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Metro", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Office2007", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Outlook", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Silk", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Simple", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Sunset", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Telerik", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Vista", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Web20", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Windows7", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    [EmbeddedSkin("TreeMap", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadTreeMap))]
    public class RadTreeMap
    {
    }
}
