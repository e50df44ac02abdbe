namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers themes under the shared control name "Input" rather than a per-class name.
    /// RadInputManager registers the same "Input" themes with its own type, so both classes draw on
    /// the same set of input stylesheets. A theme added or renamed here should be changed there
    /// too.
    /// </summary>
    [EmbeddedSkin("Input", "Black", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "BlackMetroTouch", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Bootstrap", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Glow", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Material", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Metro", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "MetroTouch", typeof(RadInputControl))]
	[EmbeddedSkin("Input", "Office2007", typeof(RadInputControl))]
	[EmbeddedSkin("Input", "Outlook", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Office2010Black", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Office2010Blue", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Office2010Silver", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Silk", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Simple", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Sunset", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Telerik", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Vista", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Web20", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "WebBlue", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Windows7", typeof(RadInputControl))]
    [EmbeddedSkin("Input", "Sequence8", typeof(RadInputControl))]
    public class RadInputControl
    {
    }
}
