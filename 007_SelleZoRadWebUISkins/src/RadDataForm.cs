namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Data form skins: 21 entries under the group name "DataForm". There is one attribute per skin
	/// name, and each pair of group name and skin name appears only once, with no duplicates.
	/// </summary>
	[EmbeddedSkin("DataForm", "Black", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "BlackMetroTouch", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Bootstrap", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Glow", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Material", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Metro", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "MetroTouch", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Office2007", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Office2010Black", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Office2010Blue", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Office2010Silver", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Outlook", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Silk", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Simple", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Sunset", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Telerik", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Vista", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Web20", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "WebBlue", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Windows7", typeof(RadDataForm))]
	[EmbeddedSkin("DataForm", "Sequence8", typeof(RadDataForm))]
	public class RadDataForm
	{
		/// <summary>
		/// Empty constructor; this class carries only skin attributes.
		/// </summary>
		public RadDataForm()
		{
		}
	}
}
