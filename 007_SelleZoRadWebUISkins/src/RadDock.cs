namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Dock skins: 21 entries under the group name "Dock", using the same skin names as the other
	/// controls. Keep this list in step with the others when adding a skin.
	/// </summary>
	[EmbeddedSkin("Dock", "Black", typeof(RadDock))]
	[EmbeddedSkin("Dock", "BlackMetroTouch", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Bootstrap", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Glow", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Material", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Metro", typeof(RadDock))]
	[EmbeddedSkin("Dock", "MetroTouch", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Office2007", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Office2010Black", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Office2010Blue", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Office2010Silver", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Outlook", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Silk", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Simple", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Sunset", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Telerik", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Vista", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Web20", typeof(RadDock))]
	[EmbeddedSkin("Dock", "WebBlue", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Windows7", typeof(RadDock))]
	[EmbeddedSkin("Dock", "Sequence8", typeof(RadDock))]
	public class RadDock
	{
		/// <summary>
		/// Empty constructor; this class only carries attributes.
		/// </summary>
		public RadDock()
		{
		}
	}
}
