/*
 * Sets 21 EmbeddedSkin attributes on an empty class. Each combines the group name "DatePicker",
 * one skin name and the type SelleZo.Rad.Web.UI.RadDatePicker. The class has no fields or methods
 * besides its constructor, so its only role is to carry this metadata for reflection.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Because attribute arguments are fixed at compile time, the skin list cannot change at run
	// time. Supporting another skin means adding another attribute line here with the same group
	// and type.
	[EmbeddedSkin("DatePicker", "Black", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Glow", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Material", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Metro", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Silk", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Simple", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Vista", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Web20", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDatePicker))]
	public class RadDatePicker
	{
		// Constructor left empty; there is nothing to initialise.
		public RadDatePicker()
		{
		}
	}
}
