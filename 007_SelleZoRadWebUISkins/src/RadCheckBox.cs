/*
 * Gives an empty class 21 EmbeddedSkin attributes whose group name is "Button", each pairing a
 * skin name with SelleZo.Rad.Web.UI.RadCheckBox. The group string and skin names match those on
 * RadButton, so the two sets differ only in the type argument. The class holds no state or logic.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Fully qualified so the argument names SelleZo.Rad.Web.UI.RadCheckBox and not the class of
	// the same name in the Skins namespace.
	[EmbeddedSkin("Button", "Black", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Glow", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Material", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Metro", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Office2007", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Outlook", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Silk", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Simple", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Sunset", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Telerik", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Vista", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Web20", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Windows7", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	[EmbeddedSkin("Button", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadCheckBox))]
	public class RadCheckBox
	{
		// Does nothing; the class has no fields to set.
		public RadCheckBox()
		{
		}
	}
}
