/*
 * Attaches 21 EmbeddedSkin attributes with the group name "Button" to an empty class, each naming
 * one skin and the type SelleZo.Rad.Web.UI.RadButton. The same group string appears on the
 * attributes of RadCheckBox, which name a different type. The class itself carries no state or
 * logic, only this metadata.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// The full namespace on the typeof argument keeps it pointing at SelleZo.Rad.Web.UI.RadButton.
	// Shortened to RadButton, it would resolve to the class declared here.
	[EmbeddedSkin("Button", "Black", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Glow", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Material", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Metro", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Office2007", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Outlook", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Silk", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Simple", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Sunset", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Telerik", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Vista", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Web20", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Windows7", typeof(SelleZo.Rad.Web.UI.RadButton))]
	[EmbeddedSkin("Button", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadButton))]
	public class RadButton
	{
		// Empty, like every constructor in these skin classes.
		public RadButton()
		{
		}
	}
}
