/*
 * Attaches twenty-one splitter skin entries to an empty class. Each EmbeddedSkinAttribute gives
 * the key "Splitter", one skin name and a type, and nothing else happens here, since attributes
 * act only when read from metadata.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The unqualified typeof(RadSplitter) binds to the class declared below in the Skins
	/// namespace. Naming a type in another namespace would need the full qualification used in the
	/// search box file.
	/// </summary>
	[EmbeddedSkinAttribute("Splitter", "Black", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "BlackMetroTouch", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Bootstrap", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Glow", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Material", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Metro", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "MetroTouch", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Office2007", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Office2010Black", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Office2010Blue", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Office2010Silver", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Outlook", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Silk", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Simple", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Sunset", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Telerik", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Vista", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Web20", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "WebBlue", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Windows7", typeof(RadSplitter))]
	[EmbeddedSkinAttribute("Splitter", "Sequence8", typeof(RadSplitter))]
	public class RadSplitter
	{
		// Empty constructor with no state to set.
		public RadSplitter() { }
	}
}
