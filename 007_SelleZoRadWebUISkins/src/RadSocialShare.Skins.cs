/*
 * Lists the skins for the social share control as metadata only: twenty-one EmbeddedSkinAttribute
 * instances on an empty class, each giving the key "SocialShare", a skin name and the type
 * SelleZo.Rad.Web.UI.RadSocialShare. Attributes do nothing on their own, so changing this file
 * changes only what a reader of the metadata sees; no code path runs through it.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The skin set and its order, Black through Windows7 and then Sequence8, is the same
	// twenty-one names used for the other controls in this folder. Keeping the lists aligned keeps
	// the controls' skin lists identical.
	[EmbeddedSkinAttribute("SocialShare", "Black", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Glow", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Material", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Metro", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Office2007", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Outlook", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Silk", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Simple", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Sunset", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Telerik", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Vista", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Web20", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Windows7", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	[EmbeddedSkinAttribute("SocialShare", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadSocialShare))]
	public class RadSocialShare
	{
		// Empty public constructor; the class stores nothing.
		public RadSocialShare() { }
	}
}
