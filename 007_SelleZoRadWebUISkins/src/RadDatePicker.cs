namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Date picker skins: 21 entries under the group name "DatePicker". This list includes
	/// "Material", which the date-time picker list does not, so the two lists differ by one entry.
	/// </summary>
	[EmbeddedSkin("DatePicker", "Black", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "BlackMetroTouch", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Bootstrap", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Glow", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Material", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Metro", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "MetroTouch", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Office2007", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Office2010Black", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Office2010Blue", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Office2010Silver", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Outlook", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Silk", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Simple", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Sunset", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Telerik", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Vista", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Web20", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "WebBlue", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Windows7", typeof(RadDatePicker))]
	[EmbeddedSkin("DatePicker", "Sequence8", typeof(RadDatePicker))]
	public class RadDatePicker
	{
		/// <summary>
		/// Empty constructor; this class only carries skin attributes.
		/// </summary>
		public RadDatePicker()
		{
		}
	}
}
