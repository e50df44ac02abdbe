namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Button skins: 21 entries under the group name "Button". The check box file reuses this same
	/// group string, so renaming it here alone would split the two controls.
	/// </summary>
	[EmbeddedSkin("Button", "Black", typeof(RadButton))]
	[EmbeddedSkin("Button", "BlackMetroTouch", typeof(RadButton))]
	[EmbeddedSkin("Button", "Bootstrap", typeof(RadButton))]
	[EmbeddedSkin("Button", "Glow", typeof(RadButton))]
	[EmbeddedSkin("Button", "Material", typeof(RadButton))]
	[EmbeddedSkin("Button", "Metro", typeof(RadButton))]
	[EmbeddedSkin("Button", "MetroTouch", typeof(RadButton))]
	[EmbeddedSkin("Button", "Office2007", typeof(RadButton))]
	[EmbeddedSkin("Button", "Office2010Black", typeof(RadButton))]
	[EmbeddedSkin("Button", "Office2010Blue", typeof(RadButton))]
	[EmbeddedSkin("Button", "Office2010Silver", typeof(RadButton))]
	[EmbeddedSkin("Button", "Outlook", typeof(RadButton))]
	[EmbeddedSkin("Button", "Silk", typeof(RadButton))]
	[EmbeddedSkin("Button", "Simple", typeof(RadButton))]
	[EmbeddedSkin("Button", "Sunset", typeof(RadButton))]
	[EmbeddedSkin("Button", "Telerik", typeof(RadButton))]
	[EmbeddedSkin("Button", "Vista", typeof(RadButton))]
	[EmbeddedSkin("Button", "Web20", typeof(RadButton))]
	[EmbeddedSkin("Button", "WebBlue", typeof(RadButton))]
	[EmbeddedSkin("Button", "Windows7", typeof(RadButton))]
	[EmbeddedSkin("Button", "Sequence8", typeof(RadButton))]
	public class RadButton
	{
		/// <summary>
		/// Empty constructor; this class has no behaviour of its own.
		/// </summary>
		public RadButton()
		{
		}
	}
}
