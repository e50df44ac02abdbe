/*
 * Places 21 EmbeddedSkin attributes for the group "Diagram" on an empty class, one per skin name,
 * each with typeof(RadDiagram). The class does nothing at run time; the attributes are its only
 * content.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Written without a namespace, RadDiagram here resolves to the class declared in this file,
	/// since lookup searches SelleZo.Rad.Web.UI.Skins first.
	/// </summary>
	[EmbeddedSkin("Diagram", "Black", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "BlackMetroTouch", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Bootstrap", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Glow", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Material", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Metro", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "MetroTouch", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Office2007", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Office2010Black", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Office2010Blue", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Office2010Silver", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Outlook", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Silk", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Simple", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Sunset", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Telerik", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Vista", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Web20", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "WebBlue", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Windows7", typeof(RadDiagram))]
	[EmbeddedSkin("Diagram", "Sequence8", typeof(RadDiagram))]
	public class RadDiagram
	{
		/// <summary>
		/// Empty constructor with nothing to set up.
		/// </summary>
		public RadDiagram()
		{
		}
	}
}
