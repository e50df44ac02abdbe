/*
 * Attaches tile skin metadata to an abstract, memberless class: twenty-one EmbeddedSkinAttribute
 * instances give the key "Tile", a skin name, and the type SelleZo.Rad.Web.UI.RadBaseTile. The
 * attributes point at a base tile type rather than any concrete tile, and, like the other skin
 * holders, nothing here runs.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// Because the attribute names RadBaseTile in SelleZo.Rad.Web.UI, the key "Tile" is tied to
	// that base type, not to the same-named abstract class declared below in the Skins namespace.
	[EmbeddedSkinAttribute("Tile", "Black", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Glow", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Material", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Metro", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Office2007", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Outlook", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Silk", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Simple", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Sunset", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Telerik", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Vista", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Web20", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Windows7", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadBaseTile))]
	public abstract class RadBaseTile
	{
		// Protected because the class is abstract; only a derived class can call it, and it does
		// nothing.
		protected RadBaseTile() { }
	}
}
