/*
 * Registers 21 theme names for the control name "LinearGauge", one EmbeddedSkin attribute per
 * theme, on an empty class that exists only to carry them.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// The typeof argument is not qualified. C# name lookup therefore resolves RadLinearGauge to
    /// the class declared just below in the Skins namespace, not to a type in SelleZo.Rad.Web.UI.
    /// Outlook comes after Office2010Silver here, and each of the 21 names appears once.
    /// </summary>
    [EmbeddedSkin("LinearGauge", "Black", typeof(RadLinearGauge))]
	[EmbeddedSkin("LinearGauge", "BlackMetroTouch", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Bootstrap", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Glow", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Material", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Metro", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "MetroTouch", typeof(RadLinearGauge))]
	[EmbeddedSkin("LinearGauge", "Office2007", typeof(RadLinearGauge))]
	[EmbeddedSkin("LinearGauge", "Office2010Black", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Office2010Blue", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Office2010Silver", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Outlook", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Silk", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Simple", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Sunset", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Telerik", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Vista", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Web20", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "WebBlue", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Windows7", typeof(RadLinearGauge))]
    [EmbeddedSkin("LinearGauge", "Sequence8", typeof(RadLinearGauge))]
    public class RadLinearGauge
    {
    }
}
