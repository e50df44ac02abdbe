/*
 * Defines an empty class used as an anchor for tag cloud skin metadata. Twenty-one
 * EmbeddedSkinAttribute instances sit on it, each with the key "TagCloud", a distinct skin name,
 * and the type SelleZo.Rad.Web.UI.RadTagCloud. The class itself never touches them; they matter
 * only when some reader pulls them from the type.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// Names are in alphabetical order from Black to Windows7, with Sequence8 appended after them.
	// Adding a skin means adding a line that keeps the same key and type so it joins this set.
	[EmbeddedSkinAttribute("TagCloud", "Black", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Glow", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Material", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Metro", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Office2007", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Outlook", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Silk", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Simple", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Sunset", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Telerik", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Vista", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Web20", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Windows7", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	[EmbeddedSkinAttribute("TagCloud", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadTagCloud))]
	public class RadTagCloud
	{
		// Empty constructor equal to the default.
		public RadTagCloud() { }
	}
}
