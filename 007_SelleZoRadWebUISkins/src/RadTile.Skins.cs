using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Here the key is "Tile" and the owner is the abstract RadBaseTile rather than a concrete
	/// class. The 21 skins are therefore tied to this base type.
	/// </summary>
	[EmbeddedSkinAttribute("Tile", "Black", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "BlackMetroTouch", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Bootstrap", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Glow", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Material", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Metro", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "MetroTouch", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Office2007", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Office2010Black", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Office2010Blue", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Office2010Silver", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Outlook", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Silk", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Simple", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Sunset", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Telerik", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Vista", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Web20", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "WebBlue", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Windows7", typeof(RadBaseTile))]
	[EmbeddedSkinAttribute("Tile", "Sequence8", typeof(RadBaseTile))]
	public abstract class RadBaseTile
	{
		/// <summary>
		/// The constructor is protected because the class is abstract. Only derived types can run
		/// it, and it does nothing.
		/// </summary>
		protected RadBaseTile() { }
	}
}
