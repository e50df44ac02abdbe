namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the 21 named themes under the control name "Label". A label can take only a theme
    /// name listed here. The theme name strings follow the same spelling used by every other
    /// control in this folder, so one page-wide theme name applies across all of them.
    /// </summary>
    [EmbeddedSkin("Label", "Black", typeof(RadLabel))]
    [EmbeddedSkin("Label", "BlackMetroTouch", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Bootstrap", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Glow", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Material", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Metro", typeof(RadLabel))]
    [EmbeddedSkin("Label", "MetroTouch", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Office2007", typeof(RadLabel))]
	[EmbeddedSkin("Label", "Outlook", typeof(RadLabel))]
	[EmbeddedSkin("Label", "Office2010Black", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Office2010Blue", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Office2010Silver", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Silk", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Simple", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Sunset", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Telerik", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Vista", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Web20", typeof(RadLabel))]
    [EmbeddedSkin("Label", "WebBlue", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Windows7", typeof(RadLabel))]
    [EmbeddedSkin("Label", "Sequence8", typeof(RadLabel))]
    public class RadLabel
    {
    }
}
