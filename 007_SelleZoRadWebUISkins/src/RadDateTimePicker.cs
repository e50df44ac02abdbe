namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Date-time picker skins: 20 entries under the group name "DateTimePicker". "Material" is not
	/// registered for this type, unlike the other controls here, which each list 21 skins. Add it
	/// here as well if it should apply to this control.
	/// </summary>
	[EmbeddedSkin("DateTimePicker", "Black", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "BlackMetroTouch", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Bootstrap", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Glow", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Metro", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "MetroTouch", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Office2007", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Office2010Black", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Office2010Blue", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Office2010Silver", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Outlook", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Silk", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Simple", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Sunset", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Telerik", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Vista", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Web20", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "WebBlue", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Windows7", typeof(RadDateTimePicker))]
	[EmbeddedSkin("DateTimePicker", "Sequence8", typeof(RadDateTimePicker))]
	public class RadDateTimePicker
	{
		/// <summary>
		/// Empty constructor; this class exists for its attributes.
		/// </summary>
		public RadDateTimePicker()
		{
		}
	}
}
