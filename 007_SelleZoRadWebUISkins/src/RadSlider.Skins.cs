using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The first argument "Slider" is the control key, and the second argument is the skin name.
	/// All 21 entries point at RadSlider, so changing the type in one entry would move that skin to
	/// a different owner.
	/// </summary>
	[EmbeddedSkinAttribute("Slider", "Black", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "BlackMetroTouch", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Bootstrap", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Glow", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Material", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Metro", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "MetroTouch", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Office2007", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Office2010Black", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Office2010Blue", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Office2010Silver", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Outlook", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Silk", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Simple", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Sunset", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Telerik", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Vista", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Web20", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "WebBlue", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Windows7", typeof(RadSlider))]
	[EmbeddedSkinAttribute("Slider", "Sequence8", typeof(RadSlider))]
	public class RadSlider
	{
		/// <summary>
		/// This constructor has no body and does no setup. The attributes above are the only
		/// content of the type.
		/// </summary>
		public RadSlider() { }
	}
}
