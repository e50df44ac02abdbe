using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The "TimePicker" key gets its own 21 skins. RadTimeView, in the next file, registers under
	// "Calendar" instead, so the two types do not share a key even though both deal with time.
	[EmbeddedSkinAttribute("TimePicker", "Black", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "BlackMetroTouch", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Bootstrap", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Glow", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Material", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Metro", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "MetroTouch", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Office2007", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Office2010Black", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Office2010Blue", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Office2010Silver", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Outlook", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Silk", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Simple", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Sunset", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Telerik", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Vista", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Web20", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "WebBlue", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Windows7", typeof(RadTimePicker))]
	[EmbeddedSkinAttribute("TimePicker", "Sequence8", typeof(RadTimePicker))]
	public class RadTimePicker
	{
		// This constructor has no body and sets nothing.
		public RadTimePicker() { }
	}
}
