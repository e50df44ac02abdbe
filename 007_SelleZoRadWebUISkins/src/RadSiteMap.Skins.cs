using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The key is "SiteMap", with the same 21 skin names that the other controls use. To keep the
	/// controls uniform, the names should stay spelled and cased the same way across every file.
	/// </summary>
	[EmbeddedSkinAttribute("SiteMap", "Black", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "BlackMetroTouch", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Bootstrap", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Glow", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Material", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Metro", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "MetroTouch", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Office2007", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Office2010Black", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Office2010Blue", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Office2010Silver", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Outlook", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Silk", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Simple", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Sunset", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Telerik", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Vista", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Web20", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "WebBlue", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Windows7", typeof(RadSiteMap))]
	[EmbeddedSkinAttribute("SiteMap", "Sequence8", typeof(RadSiteMap))]
	public class RadSiteMap
	{
		/// <summary>
		/// This constructor is empty, so the type holds only the skin registrations above.
		/// </summary>
		public RadSiteMap() { }
	}
}
