/*
 * Declares an empty holder class for slider skin metadata: twenty-one EmbeddedSkinAttribute
 * instances tie the key "Slider" and the SelleZo.Rad.Web.UI.RadSlider type to one skin name each.
 * The class has no members beyond an empty constructor, so all behaviour lives wherever the
 * attributes are read.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The key string must match across all twenty-one lines; a line with a different first
	// argument would pair that skin with a different key. Order is alphabetical except for
	// Sequence8, which comes last.
	[EmbeddedSkinAttribute("Slider", "Black", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Glow", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Material", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Metro", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Office2007", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Outlook", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Silk", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Simple", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Sunset", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Telerik", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Vista", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Web20", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Windows7", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadSlider))]
	public class RadSlider
	{
		// Empty constructor matching the default; there is no state to set.
		public RadSlider() { }
	}
}
