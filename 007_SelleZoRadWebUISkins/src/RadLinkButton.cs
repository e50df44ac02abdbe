/*
 * Registers 21 theme names, one EmbeddedSkin attribute each, on an empty class that carries them.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// The control name is "Button", not a name taken from the class. The typeof argument is not
    /// qualified, so it resolves to the RadLinkButton class declared below in this Skins namespace.
    /// Each of the 21 theme names appears once, and Outlook follows the Office2010 themes.
    /// </summary>
    [EmbeddedSkin("Button", "Black", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "BlackMetroTouch", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Bootstrap", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Glow", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Material", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Metro", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "MetroTouch", typeof(RadLinkButton))]
	[EmbeddedSkin("Button", "Office2007", typeof(RadLinkButton))]
	[EmbeddedSkin("Button", "Office2010Black", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Office2010Blue", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Office2010Silver", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Outlook", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Silk", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Simple", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Sunset", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Telerik", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Vista", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Web20", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "WebBlue", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Windows7", typeof(RadLinkButton))]
    [EmbeddedSkin("Button", "Sequence8", typeof(RadLinkButton))]
    public class RadLinkButton
    {
    }
}
