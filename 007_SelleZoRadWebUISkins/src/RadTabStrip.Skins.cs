/*
 * Serves only as a carrier for tab strip skin metadata: the empty class collects twenty-one
 * EmbeddedSkinAttribute instances, each joining the key "TabStrip" to one skin name and to the
 * type SelleZo.Rad.Web.UI.RadTabStrip. No method here does work, so there is no data path or
 * shared state; behaviour depends entirely on whatever code reads these attributes.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// Each line differs only in its second argument, and the twenty-one names are distinct, so no
	// skin is listed twice for this key. Fully qualifying the type keeps it apart from this class
	// of the same simple name.
	[EmbeddedSkinAttribute("TabStrip", "Black", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Glow", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Material", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Metro", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Office2007", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Outlook", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Silk", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Simple", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Sunset", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Telerik", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Vista", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Web20", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Windows7", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	[EmbeddedSkinAttribute("TabStrip", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadTabStrip))]
	public class RadTabStrip
	{
		// Empty and parameterless; nothing to initialise.
		public RadTabStrip() { }
	}
}
