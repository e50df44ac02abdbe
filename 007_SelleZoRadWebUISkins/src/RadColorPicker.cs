/*
 * Declares, as metadata on an empty class, 21 EmbeddedSkin attributes for the group "ColorPicker",
 * each paired with SelleZo.Rad.Web.UI.RadColorPicker. There is one per skin name, from Black to
 * Sequence8. The class does nothing at run time; its content is the attribute list, which
 * reflection returns from the type.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Reflection does not promise to return these attributes in source order. The order of the
	// listing therefore carries no meaning for code that reads them.
	[EmbeddedSkin("ColorPicker", "Black", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Glow", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Material", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Metro", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Office2007", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Outlook", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Silk", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Simple", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Sunset", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Telerik", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Vista", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Web20", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Windows7", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadColorPicker))]
	public class RadColorPicker
	{
		// Empty constructor, equal to the implicit default.
		public RadColorPicker()
		{
		}
	}
}
