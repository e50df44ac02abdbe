namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Mirrors the "Input" registrations in RadInputControl, with this class as the owning type
    /// instead. Because both classes use the control name "Input", a theme name listed here but
    /// missing from the other list would be registered for only one of the two classes. Keep both
    /// lists identical.
    /// </summary>
    [EmbeddedSkin("Input", "Black", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "BlackMetroTouch", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Bootstrap", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Glow", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Material", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Metro", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "MetroTouch", typeof(RadInputManager))]
	[EmbeddedSkin("Input", "Office2007", typeof(RadInputManager))]
	[EmbeddedSkin("Input", "Outlook", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Office2010Black", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Office2010Blue", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Office2010Silver", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Silk", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Simple", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Sunset", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Telerik", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Vista", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Web20", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "WebBlue", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Windows7", typeof(RadInputManager))]
    [EmbeddedSkin("Input", "Sequence8", typeof(RadInputManager))]
    public class RadInputManager
    {
    }
}
