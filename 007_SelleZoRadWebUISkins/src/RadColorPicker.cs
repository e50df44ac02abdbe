namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Color picker skins: 21 entries under the group name "ColorPicker", using the same skin names
	/// and order as the other controls. Keep the list aligned with the others when adding a skin,
	/// so every control offers the same set.
	/// </summary>
	[EmbeddedSkin("ColorPicker", "Black", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "BlackMetroTouch", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Bootstrap", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Glow", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Material", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Metro", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "MetroTouch", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Office2007", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Office2010Black", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Office2010Blue", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Office2010Silver", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Outlook", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Silk", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Simple", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Sunset", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Telerik", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Vista", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Web20", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "WebBlue", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Windows7", typeof(RadColorPicker))]
	[EmbeddedSkin("ColorPicker", "Sequence8", typeof(RadColorPicker))]
	public class RadColorPicker
	{
		/// <summary>
		/// Empty constructor; this class only carries its skin attributes.
		/// </summary>
		public RadColorPicker()
		{
		}
	}
}
