namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Check box skins: registered under the group name "Button", not a group of their own. This
	/// means they share the button's group string, so changing it here changes which group the
	/// check box skins belong to.
	/// </summary>
	[EmbeddedSkin("Button", "Black", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "BlackMetroTouch", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Bootstrap", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Glow", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Material", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Metro", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "MetroTouch", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Office2007", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Office2010Black", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Office2010Blue", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Office2010Silver", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Outlook", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Silk", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Simple", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Sunset", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Telerik", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Vista", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Web20", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "WebBlue", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Windows7", typeof(RadCheckBox))]
	[EmbeddedSkin("Button", "Sequence8", typeof(RadCheckBox))]
	public class RadCheckBox
	{
		/// <summary>
		/// Empty constructor; this class holds only attributes.
		/// </summary>
		public RadCheckBox()
		{
		}
	}
}
