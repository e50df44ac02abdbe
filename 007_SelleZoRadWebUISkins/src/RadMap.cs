/*
 * Registers 21 theme names for the control name "Map", one EmbeddedSkin attribute per theme, on an
 * empty class.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// The unqualified typeof(RadMap) resolves to the class declared below in this Skins namespace.
    /// The names run in plain alphabetical order, and each of the 21 appears once.
    /// </summary>
    [EmbeddedSkin("Map", "Black", typeof(RadMap))]
    [EmbeddedSkin("Map", "BlackMetroTouch", typeof(RadMap))]
    [EmbeddedSkin("Map", "Bootstrap", typeof(RadMap))]
    [EmbeddedSkin("Map", "Glow", typeof(RadMap))]
    [EmbeddedSkin("Map", "Material", typeof(RadMap))]
    [EmbeddedSkin("Map", "Metro", typeof(RadMap))]
    [EmbeddedSkin("Map", "MetroTouch", typeof(RadMap))]
    [EmbeddedSkin("Map", "Office2007", typeof(RadMap))]
    [EmbeddedSkin("Map", "Office2010Black", typeof(RadMap))]
    [EmbeddedSkin("Map", "Office2010Blue", typeof(RadMap))]
    [EmbeddedSkin("Map", "Office2010Silver", typeof(RadMap))]
    [EmbeddedSkin("Map", "Outlook", typeof(RadMap))]
    [EmbeddedSkin("Map", "Silk", typeof(RadMap))]
    [EmbeddedSkin("Map", "Simple", typeof(RadMap))]
    [EmbeddedSkin("Map", "Sunset", typeof(RadMap))]
    [EmbeddedSkin("Map", "Telerik", typeof(RadMap))]
    [EmbeddedSkin("Map", "Vista", typeof(RadMap))]
    [EmbeddedSkin("Map", "Web20", typeof(RadMap))]
    [EmbeddedSkin("Map", "WebBlue", typeof(RadMap))]
    [EmbeddedSkin("Map", "Windows7", typeof(RadMap))]
    [EmbeddedSkin("Map", "Sequence8", typeof(RadMap))]
    public class RadMap
    {
    }
}
