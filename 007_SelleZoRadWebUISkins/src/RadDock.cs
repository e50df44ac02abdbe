/*
 * Gives an empty class 21 EmbeddedSkin attributes under the group "Dock", each naming one skin and
 * the type SelleZo.Rad.Web.UI.RadDock. The type adds no behavior of its own. The entries are
 * metadata that reflection can read from it.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Keep the SelleZo.Rad.Web.UI prefix on typeof. Inside this namespace, the bare name RadDock
	// means the class declared below.
	[EmbeddedSkin("Dock", "Black", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Glow", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Material", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Metro", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Silk", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Simple", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Vista", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Web20", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDock))]
	[EmbeddedSkin("Dock", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDock))]
	public class RadDock
	{
		// Empty constructor matching the compiler's implicit default.
		public RadDock()
		{
		}
	}
}
