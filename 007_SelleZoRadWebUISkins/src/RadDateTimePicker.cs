/*
 * Attaches 20 EmbeddedSkin attributes with the group "DateTimePicker" to an empty class, each
 * pairing a skin name with SelleZo.Rad.Web.UI.RadDateTimePicker. The list runs from Black to
 * Sequence8, so reflection on this class yields 20 entries. The class itself holds no state or
 * logic.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// The typeof argument is fully qualified so it refers to SelleZo.Rad.Web.UI.RadDateTimePicker
	// rather than to the class of the same name in this namespace. Each line must keep that
	// prefix.
	[EmbeddedSkin("DateTimePicker", "Black", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Glow", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Metro", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Silk", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Simple", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Vista", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Web20", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDateTimePicker))]
	public class RadDateTimePicker
	{
		// Empty constructor, equal to the implicit default; the class holds no fields.
		public RadDateTimePicker()
		{
		}
	}
}
