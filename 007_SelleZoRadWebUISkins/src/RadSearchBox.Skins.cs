/*
 * Holds no logic: an empty class whose only content is a stack of twenty-one EmbeddedSkinAttribute
 * instances, each pairing the key "SearchBox" with one skin name and the RadSearchBox control
 * type. Attributes act only where other code reads them from this type's metadata, so there is no
 * state and no call order here.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// Skin names run alphabetically from Black to Windows7, with Sequence8 added at the end. The
	// typeof argument is fully qualified, so it names the control in SelleZo.Rad.Web.UI, not this
	// same-named class in the Skins namespace.
	[EmbeddedSkinAttribute("SearchBox", "Black", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Glow", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Material", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Metro", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Office2007", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Outlook", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Silk", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Simple", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Sunset", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Telerik", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Vista", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Web20", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Windows7", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadSearchBox))]
	public class RadSearchBox
	{
		// Empty constructor, same as the default one; the class has no fields.
		public RadSearchBox() { }
	}
}
