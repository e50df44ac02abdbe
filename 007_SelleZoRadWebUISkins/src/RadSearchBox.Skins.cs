using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// Each attribute pairs the control key "SearchBox" with one skin name and the type that owns
	// it, giving 21 skins here. A name missing from this list is not registered for this type, so
	// adding or removing a skin means editing this list and keeping it in step with the other
	// controls' lists.
	[EmbeddedSkinAttribute("SearchBox", "Black", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "BlackMetroTouch", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Bootstrap", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Glow", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Material", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Metro", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "MetroTouch", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Office2007", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Office2010Black", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Office2010Blue", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Office2010Silver", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Outlook", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Silk", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Simple", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Sunset", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Telerik", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Vista", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Web20", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "WebBlue", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Windows7", typeof(RadSearchBox))]
	[EmbeddedSkinAttribute("SearchBox", "Sequence8", typeof(RadSearchBox))]
	public class RadSearchBox
	{
		// The constructor is empty, so the type carries nothing beyond its skin attributes.
		public RadSearchBox() { }
	}
}
