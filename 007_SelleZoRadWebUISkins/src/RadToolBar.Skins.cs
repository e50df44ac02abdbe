using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The 21 "ToolBar" skins register against RadToolBar, and each entry carries the same key and
	/// type. A typo in either argument would file that one skin somewhere else.
	/// </summary>
	[EmbeddedSkinAttribute("ToolBar", "Black", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "BlackMetroTouch", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Bootstrap", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Glow", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Material", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Metro", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "MetroTouch", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Office2007", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Office2010Black", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Office2010Blue", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Office2010Silver", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Outlook", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Silk", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Simple", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Sunset", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Telerik", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Vista", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Web20", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "WebBlue", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Windows7", typeof(RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Sequence8", typeof(RadToolBar))]
	public class RadToolBar
	{
		/// <summary>
		/// This constructor does nothing. The attributes are the whole content of the type.
		/// </summary>
		public RadToolBar() { }
	}
}
