namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Data pager skins: 21 entries under the group name "DataPager". These use the same skin list
	/// as the other controls, with "Sequence8" last, so new entries should follow the same
	/// ordering.
	/// </summary>
	[EmbeddedSkin("DataPager", "Black", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "BlackMetroTouch", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Bootstrap", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Glow", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Material", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Metro", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "MetroTouch", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Office2007", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Office2010Black", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Office2010Blue", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Office2010Silver", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Outlook", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Silk", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Simple", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Sunset", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Telerik", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Vista", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Web20", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "WebBlue", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Windows7", typeof(RadDataPager))]
	[EmbeddedSkin("DataPager", "Sequence8", typeof(RadDataPager))]
	public class RadDataPager
	{
		/// <summary>
		/// Empty constructor; this class has no state to set up.
		/// </summary>
		public RadDataPager()
		{
		}
	}
}
