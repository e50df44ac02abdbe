/*
 * Adds twenty-one skin entries for the time view to an empty class, each EmbeddedSkinAttribute
 * giving a key, a skin name and a type. The class has no behaviour of its own.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The first argument is "Calendar" rather than a name matching the class. Because
	/// typeof(RadTimeView) is unqualified, C# lookup binds it to the class declared below in this
	/// namespace.
	/// </summary>
	[EmbeddedSkinAttribute("Calendar", "Black", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "BlackMetroTouch", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Bootstrap", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Glow", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Material", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Metro", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "MetroTouch", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Office2007", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Office2010Black", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Office2010Blue", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Office2010Silver", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Outlook", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Silk", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Simple", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Sunset", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Telerik", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Vista", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Web20", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "WebBlue", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Windows7", typeof(RadTimeView))]
	[EmbeddedSkinAttribute("Calendar", "Sequence8", typeof(RadTimeView))]
	public class RadTimeView
	{
		// Empty constructor, same as the default.
		public RadTimeView() { }
	}
}
