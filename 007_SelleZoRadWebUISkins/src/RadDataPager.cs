/*
 * Annotates an empty class with 21 EmbeddedSkin attributes under the group "DataPager", one per
 * skin name, each naming SelleZo.Rad.Web.UI.RadDataPager as its type. There is no state, no method
 * and no logic. The attribute list, read by reflection, is the whole content.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// The typeof argument keeps its SelleZo.Rad.Web.UI prefix. Dropping the prefix would make it
	// name the Skins class below, which has the same simple name.
	[EmbeddedSkin("DataPager", "Black", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Glow", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Material", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Metro", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Silk", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Simple", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Vista", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Web20", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	[EmbeddedSkin("DataPager", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDataPager))]
	public class RadDataPager
	{
		// No-op constructor, matching the default C# would supply.
		public RadDataPager()
		{
		}
	}
}
