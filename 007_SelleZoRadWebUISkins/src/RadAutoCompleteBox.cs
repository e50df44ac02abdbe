/*
 * Marks an otherwise empty class with 21 EmbeddedSkin attributes, each giving the group name
 * "AutoCompleteBox", one skin name and a type argument. No state or logic lives here. The
 * attributes are metadata that reflection can read from the class.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Here typeof(RadAutoCompleteBox) is written without a namespace. Inside
	// SelleZo.Rad.Web.UI.Skins it binds to the class declared below, since C# searches the
	// innermost namespace first.
	[EmbeddedSkin("AutoCompleteBox", "Black", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "BlackMetroTouch", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Bootstrap", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Glow", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Material", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Metro", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "MetroTouch", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Office2007", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Office2010Black", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Office2010Blue", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Office2010Silver", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Outlook", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Silk", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Simple", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Sunset", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Telerik", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Vista", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Web20", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "WebBlue", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Windows7", typeof(RadAutoCompleteBox))]
	[EmbeddedSkin("AutoCompleteBox", "Sequence8", typeof(RadAutoCompleteBox))]
	public class RadAutoCompleteBox
	{
		// Public constructor with no body, equivalent to the implicit default.
		public RadAutoCompleteBox()
		{
		}
	}
}
