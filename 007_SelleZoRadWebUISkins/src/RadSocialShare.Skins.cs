using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The key "SocialShare" matches the class name without its "Rad" prefix, and there are 21
	// skins. Declaring the same key and skin name twice on this type would repeat that
	// registration, so each pair should appear only once.
	[EmbeddedSkinAttribute("SocialShare", "Black", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "BlackMetroTouch", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Bootstrap", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Glow", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Material", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Metro", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "MetroTouch", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Office2007", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Office2010Black", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Office2010Blue", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Office2010Silver", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Outlook", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Silk", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Simple", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Sunset", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Telerik", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Vista", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Web20", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "WebBlue", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Windows7", typeof(RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Sequence8", typeof(RadSocialShare))]
	public class RadSocialShare
	{
		// This constructor is empty. Creating an instance sets no state.
		public RadSocialShare() { }
	}
}
