/*
 * Attaches 21 EmbeddedSkin attributes to an otherwise empty class. Each one pairs the group name
 * "Ajax" with one skin name and with the type SelleZo.Rad.Web.UI.RadAjaxLoadingPanel. The class
 * holds no state or logic. The list is type metadata, so it takes effect only where reflection
 * reads it.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Repeating the attribute on one class compiles only if EmbeddedSkin's usage allows multiple
	// instances. The typeof target is fully qualified because the bare name here would bind to the
	// class declared below.
	[EmbeddedSkin("Ajax", "Black", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Glow", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Material", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Metro", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Office2007", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Outlook", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Silk", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Simple", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Sunset", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Telerik", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Vista", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Web20", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Windows7", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadAjaxLoadingPanel))]
	public class RadAjaxLoadingPanel
	{
		// Same as the constructor the compiler would emit by default.
		public RadAjaxLoadingPanel()
		{
		}
	}
}
