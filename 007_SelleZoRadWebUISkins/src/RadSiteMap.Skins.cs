/*
 * Registers site map skins purely through metadata. The empty class below carries twenty-one
 * EmbeddedSkinAttribute entries, all with the key "SiteMap" and the type
 * SelleZo.Rad.Web.UI.RadSiteMap, differing only in the skin name. Nothing executes here, and the
 * entries take effect only when something reads them from this class.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// Repeating one attribute twenty-one times on a single class is legal only because the
	// attribute type allows multiple uses. A new skin is one more line with the same key and type.
	[EmbeddedSkinAttribute("SiteMap", "Black", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Glow", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Material", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Metro", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Office2007", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Outlook", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Silk", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Simple", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Sunset", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Telerik", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Vista", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Web20", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Windows7", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadSiteMap))]
	public class RadSiteMap
	{
		// Parameterless and empty; there is nothing to initialise.
		public RadSiteMap() { }
	}
}
