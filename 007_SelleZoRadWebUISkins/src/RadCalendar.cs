/*
 * Lists 21 EmbeddedSkin entries for the group "Calendar" on an empty class, one per skin name,
 * each bound to SelleZo.Rad.Web.UI.RadCalendar. The class has no members of its own beyond a
 * constructor. Everything it carries is attribute metadata, exposed through reflection.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Attribute arguments must be compile-time constants or typeof expressions, so skin names
	// cannot be built from variables here. Adding a skin means adding another line with the same
	// group and type.
	[EmbeddedSkin("Calendar", "Black", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Glow", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Material", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Metro", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Office2007", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Outlook", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Silk", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Simple", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Sunset", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Telerik", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Vista", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Web20", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Windows7", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	[EmbeddedSkin("Calendar", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadCalendar))]
	public class RadCalendar
	{
		// Parameterless constructor equivalent to the compiler default.
		public RadCalendar()
		{
		}
	}
}
