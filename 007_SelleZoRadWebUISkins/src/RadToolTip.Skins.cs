using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The "ToolTip" skins are owned by RadToolTipBase, a base type that is not abstract here. The
	// key "ToolTip" follows the control name rather than the class name.
	[EmbeddedSkinAttribute("ToolTip", "Black", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "BlackMetroTouch", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Bootstrap", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Glow", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Material", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Metro", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "MetroTouch", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Office2007", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Office2010Black", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Office2010Blue", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Office2010Silver", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Outlook", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Silk", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Simple", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Sunset", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Telerik", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Vista", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Web20", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "WebBlue", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Windows7", typeof(RadToolTipBase))]
	[EmbeddedSkinAttribute("ToolTip", "Sequence8", typeof(RadToolTipBase))]
	public class RadToolTipBase
	{
		// This constructor is public and empty, so the base type can be created directly.
		public RadToolTipBase() { }
	}
}
