/*
 * Carries the tile list skin entries as metadata on an empty class: twenty-one
 * EmbeddedSkinAttribute instances, all sharing the key "TileList" and the type
 * SelleZo.Rad.Web.UI.RadTileList, one per skin name. The class defines no members besides its
 * constructor, so it has no state; what the entries do is decided wherever they are read.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The key "TileList" is separate from the "Tile" key used for the base tile type, so tile list
	// and tile skins are listed independently. The type is fully qualified to keep it apart from
	// this same-named class.
	[EmbeddedSkinAttribute("TileList", "Black", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Glow", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Material", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Metro", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Office2007", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Outlook", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Silk", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Simple", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Sunset", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Telerik", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Vista", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Web20", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Windows7", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	[EmbeddedSkinAttribute("TileList", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadTileList))]
	public class RadTileList
	{
		// Empty constructor; nothing to set.
		public RadTileList() { }
	}
}
