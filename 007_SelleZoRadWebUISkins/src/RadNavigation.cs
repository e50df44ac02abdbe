/*
 * Registers 21 theme names for the control name "Navigation", one EmbeddedSkin attribute per
 * theme, on an empty class that exists only to carry them.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// The unqualified typeof(RadNavigation) resolves to the class declared below in this Skins
    /// namespace. The names run alphabetically, with Outlook before Silk. Each of the 21 appears
    /// once, matching the theme set in the other files. A new theme needs its own attribute here,
    /// with the same control string and owning type.
    /// </summary>
    [EmbeddedSkin("Navigation", "Black", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "BlackMetroTouch", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Bootstrap", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Glow", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Material", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Metro", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "MetroTouch", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Office2007", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Office2010Black", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Office2010Blue", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Office2010Silver", typeof(RadNavigation))]
	[EmbeddedSkin("Navigation", "Outlook", typeof(RadNavigation))]
	[EmbeddedSkin("Navigation", "Silk", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Simple", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Sunset", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Telerik", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Vista", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Web20", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "WebBlue", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Windows7", typeof(RadNavigation))]
    [EmbeddedSkin("Navigation", "Sequence8", typeof(RadNavigation))]
    public class RadNavigation
    {
    }
}
