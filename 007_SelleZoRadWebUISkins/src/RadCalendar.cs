namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Calendar skins: 21 entries under the group name "Calendar". The date picker and date-time
	/// picker register their own groups separately, so a skin added here does not reach them.
	/// </summary>
	[EmbeddedSkin("Calendar", "Black", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "BlackMetroTouch", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Bootstrap", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Glow", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Material", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Metro", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "MetroTouch", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Office2007", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Office2010Black", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Office2010Blue", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Office2010Silver", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Outlook", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Silk", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Simple", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Sunset", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Telerik", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Vista", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Web20", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "WebBlue", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Windows7", typeof(RadCalendar))]
	[EmbeddedSkin("Calendar", "Sequence8", typeof(RadCalendar))]
	public class RadCalendar
	{
		/// <summary>
		/// Empty constructor; this class only carries its skin attributes.
		/// </summary>
		public RadCalendar()
		{
		}
	}
}
