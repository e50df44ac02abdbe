/*
 * Puts 21 EmbeddedSkin attributes with the group name "DataForm" on an empty class, each pairing
 * one skin name with SelleZo.Rad.Web.UI.RadDataForm. The class contributes nothing at run time but
 * this attribute metadata, available through reflection on the type.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Every line repeats the same group string and type. A change to either has to be made on all
	// 21 lines, or the entries for this class will carry mixed values.
	[EmbeddedSkin("DataForm", "Black", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Glow", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Material", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Metro", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Silk", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Simple", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Vista", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Web20", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	[EmbeddedSkin("DataForm", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDataForm))]
	public class RadDataForm
	{
		// Adds nothing beyond the implicit default constructor.
		public RadDataForm()
		{
		}
	}
}
