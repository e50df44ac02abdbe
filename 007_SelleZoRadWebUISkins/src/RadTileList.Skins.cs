using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// "TileList" is a separate key from "Tile", so the list and its tiles have independent
	/// registrations, each with the same 21 skin names.
	/// </summary>
	[EmbeddedSkinAttribute("TileList", "Black", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "BlackMetroTouch", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Bootstrap", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Glow", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Material", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Metro", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "MetroTouch", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Office2007", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Office2010Black", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Office2010Blue", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Office2010Silver", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Outlook", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Silk", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Simple", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Sunset", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Telerik", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Vista", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Web20", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "WebBlue", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Windows7", typeof(RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Sequence8", typeof(RadTileList))]
	public class RadTileList
	{
		// This constructor is empty. The type carries only the skin registrations.
		public RadTileList() { }
	}
}
