namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes under the control name "Menu". The 21 theme names here match those of
    /// the navigation and other controls, so a single theme name can be applied to every control on
    /// a page. Removing an entry would leave the menu with no stylesheet to look up for that theme.
    /// </summary>
    [EmbeddedSkin("Menu", "Black", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "BlackMetroTouch", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Bootstrap", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Glow", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Material", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Metro", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "MetroTouch", typeof(RadMenu))]
	[EmbeddedSkin("Menu", "Office2007", typeof(RadMenu))]
	[EmbeddedSkin("Menu", "Office2010Black", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Office2010Blue", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Office2010Silver", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Outlook", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Silk", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Simple", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Sunset", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Telerik", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Vista", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Web20", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "WebBlue", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Windows7", typeof(RadMenu))]
    [EmbeddedSkin("Menu", "Sequence8", typeof(RadMenu))]
    public class RadMenu
    {
    }
}
