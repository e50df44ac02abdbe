/*
 * Gives the toggle button its skin entries through metadata alone: twenty-one
 * EmbeddedSkinAttribute instances on an empty class, each with the key "Button", one skin name,
 * and a type. No code runs here and no state is kept.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The key is "Button" rather than a toggle-specific name. The unqualified
	// typeof(RadToggleButton) is resolved from this namespace, so it names the class declared just
	// below.
	[EmbeddedSkinAttribute("Button", "Black", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "BlackMetroTouch", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Bootstrap", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Glow", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Material", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Metro", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "MetroTouch", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Office2007", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Office2010Black", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Office2010Blue", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Office2010Silver", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Outlook", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Silk", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Simple", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Sunset", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Telerik", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Vista", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Web20", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "WebBlue", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Windows7", typeof(RadToggleButton))]
	[EmbeddedSkinAttribute("Button", "Sequence8", typeof(RadToggleButton))]
	public class RadToggleButton
	{
		// Empty constructor with nothing to initialise.
		public RadToggleButton() { }
	}
}
