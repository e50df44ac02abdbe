using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The 21 "ToolBar" skins register against RadToolBar, and each entry carries the same key and
	/// type. A typo in either argument would file that one skin somewhere else.
	/// </summary>
	[EmbeddedSkinAttribute("ToolBar", "Black", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Glow", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Material", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Metro", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Office2007", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Outlook", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Silk", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Simple", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Sunset", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Telerik", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Vista", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Web20", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Windows7", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	[EmbeddedSkinAttribute("ToolBar", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadToolBar))]
	public class RadToolBar
	{
		/// <summary>
		/// This constructor does nothing. The attributes are the whole content of the type.
		/// </summary>
		public RadToolBar() { }
	}
}
