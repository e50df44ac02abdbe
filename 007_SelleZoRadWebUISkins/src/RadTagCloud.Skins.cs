using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The "TagCloud" skins are registered one attribute per skin, 21 in total. Adding a skin only
	/// takes one more line with the same key and type.
	/// </summary>
	[EmbeddedSkinAttribute("TagCloud", "Black", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "BlackMetroTouch", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Bootstrap", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Glow", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Material", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Metro", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "MetroTouch", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Office2007", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Office2010Black", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Office2010Blue", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Office2010Silver", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Outlook", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Silk", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Simple", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Sunset", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Telerik", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Vista", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Web20", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "WebBlue", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Windows7", typeof(RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Sequence8", typeof(RadTagCloud))]
	public class RadTagCloud
	{
		// This constructor has no body, so the type adds nothing beyond its attributes.
		public RadTagCloud() { }
	}
}
