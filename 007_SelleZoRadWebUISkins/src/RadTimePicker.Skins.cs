/*
 * An empty class whose only content is metadata for the time picker: twenty-one
 * EmbeddedSkinAttribute instances, each combining the key "TimePicker" with one skin name and the
 * type SelleZo.Rad.Web.UI.RadTimePicker. Nothing here executes or holds state; the pairs are
 * available only to code that reads attributes off this type.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The key is "TimePicker", while the time view holder uses "Calendar", so the two controls'
	// entries sit under different keys. Fully qualifying the type avoids binding to this class of
	// the same name.
	[EmbeddedSkinAttribute("TimePicker", "Black", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Glow", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Material", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Metro", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Office2007", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Outlook", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Silk", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Simple", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Sunset", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Telerik", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Vista", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Web20", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Windows7", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadTimePicker))]
	public class RadTimePicker
	{
		// Empty constructor matching the default, with no fields behind it.
		public RadTimePicker() { }
	}
}
