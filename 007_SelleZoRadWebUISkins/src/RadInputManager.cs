namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Mirrors the "Input" registrations in RadInputControl, with the input manager control as the owning type
    /// instead. Because both classes use the control name "Input", a theme name listed here but
    /// missing from the other list would be registered for only one of the two classes. Keep both
    /// lists identical.
    /// </summary>
    [EmbeddedSkin("Input", "Black", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Glow", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Material", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Metro", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
	[EmbeddedSkin("Input", "Office2007", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
	[EmbeddedSkin("Input", "Outlook", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Silk", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Simple", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Sunset", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Telerik", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Vista", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Web20", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Windows7", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    [EmbeddedSkin("Input", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadInputManager))]
    public class RadInputManager
    {
    }
}
