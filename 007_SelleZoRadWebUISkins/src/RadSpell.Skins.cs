/*
 * An empty class whose twenty-one EmbeddedSkinAttribute instances pair the key "Spell" with each
 * skin name. It has no logic and no state, and the attributes matter only where something reads
 * them.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Unlike the fully qualified typeof arguments in several sibling files, typeof(RadSpell) is
	/// unqualified. C# lookup from this namespace finds the class declared below, so every line
	/// here names SelleZo.Rad.Web.UI.Skins.RadSpell itself.
	/// </summary>
	[EmbeddedSkinAttribute("Spell", "Black", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "BlackMetroTouch", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Bootstrap", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Glow", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Material", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Metro", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "MetroTouch", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Office2007", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Office2010Black", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Office2010Blue", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Office2010Silver", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Outlook", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Silk", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Simple", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Sunset", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Telerik", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Vista", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Web20", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "WebBlue", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Windows7", typeof(RadSpell))]
	[EmbeddedSkinAttribute("Spell", "Sequence8", typeof(RadSpell))]
	public class RadSpell
	{
		/// <summary>
		/// Empty constructor, same as the default.
		/// </summary>
		public RadSpell() { }
	}
}
