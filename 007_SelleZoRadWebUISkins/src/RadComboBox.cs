/*
 * Carries combo box skin entries as EmbeddedSkin attributes on an otherwise empty class, one skin
 * name per line from Black to Sequence8. No state or run-time logic exists here. The attributes
 * are metadata read through reflection on the class. Several EmbeddedSkin attributes can sit on
 * one type only because the attribute's usage permits multiple instances.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Combo box skins: 21 entries under the group name "ComboBox". The third argument must stay
	/// typeof(SelleZo.Rad.Web.UI.RadComboBox) on every line, or a skin would be tied to a different type.
	/// </summary>
	[EmbeddedSkin("ComboBox", "Black", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Glow", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Material", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Metro", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Office2007", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Outlook", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Silk", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Simple", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Sunset", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Telerik", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Vista", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Web20", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Windows7", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	[EmbeddedSkin("ComboBox", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadComboBox))]
	public class RadComboBox
	{
		// Explicitly declared but empty, it behaves exactly like the constructor C# would
		// generate. Deleting it is harmless only while no other constructor is added, since any
		// added constructor would suppress the implicit parameterless one.
		public RadComboBox()
		{
		}
	}
}
