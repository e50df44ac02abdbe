/*
 * Attaches twenty-one EmbeddedSkinAttribute instances, one per skin name from Black to Windows7
 * plus Sequence8, to an empty class, each tying the key "ToolTip" to
 * SelleZo.Rad.Web.UI.RadToolTip. The class itself is named RadToolTipBase, so neither the file
 * name nor the class name matches the type the attributes point at, and renaming the class would
 * not change what they name. Nothing here runs or stores state.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	// The "ToolTip" skins register against the RadToolTip control; the empty class here only
	// carries the attributes. The key "ToolTip" follows the control name rather than the class name.
	[EmbeddedSkinAttribute("ToolTip", "Black", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Glow", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Material", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Metro", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Office2007", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Outlook", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Silk", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Simple", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Sunset", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Telerik", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Vista", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Web20", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Windows7", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	[EmbeddedSkinAttribute("ToolTip", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadToolTip))]
	public class RadToolTipBase
	{
		// Public, parameterless and empty, like the constructors of the other skin holder classes.
		// Instances carry nothing beyond the class-level attributes, which belong to the type
		// rather than to any instance.
		public RadToolTipBase() { }
	}
}
