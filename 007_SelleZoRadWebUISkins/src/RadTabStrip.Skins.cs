using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The key "TabStrip" drops the "Rad" prefix from the class name. Keeping the same 21 names as
	/// the other files lets pages pick one skin name and apply it to every control.
	/// </summary>
	[EmbeddedSkinAttribute("TabStrip", "Black", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "BlackMetroTouch", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Bootstrap", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Glow", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Material", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Metro", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "MetroTouch", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Office2007", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Office2010Black", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Office2010Blue", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Office2010Silver", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Outlook", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Silk", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Simple", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Sunset", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Telerik", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Vista", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Web20", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "WebBlue", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Windows7", typeof(RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Sequence8", typeof(RadTabStrip))]
	public class RadTabStrip
	{
		// This constructor is empty and performs no work.
		public RadTabStrip() { }
	}
}
