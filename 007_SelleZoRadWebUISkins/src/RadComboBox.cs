namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Combo box skins: 21 entries under the group name "ComboBox". The third argument must stay
	/// typeof(RadComboBox) on every line, or a skin would be tied to a different type.
	/// </summary>
	[EmbeddedSkin("ComboBox", "Black", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "BlackMetroTouch", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Bootstrap", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Glow", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Material", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Metro", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "MetroTouch", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Office2007", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Office2010Black", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Office2010Blue", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Office2010Silver", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Outlook", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Silk", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Simple", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Sunset", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Telerik", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Vista", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Web20", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "WebBlue", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Windows7", typeof(RadComboBox))]
	[EmbeddedSkin("ComboBox", "Sequence8", typeof(RadComboBox))]
	public class RadComboBox
	{
		/// <summary>
		/// Empty constructor; this class exists for its attributes.
		/// </summary>
		public RadComboBox()
		{
		}
	}
}
