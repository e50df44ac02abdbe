namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Loading panel skins: 21 entries, each pairing the group name "Ajax" with one skin name for
	/// this type. Adding a skin means adding one more attribute here, with the same first argument
	/// and type.
	/// </summary>
	[EmbeddedSkin("Ajax", "Black", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "BlackMetroTouch", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Bootstrap", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Glow", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Material", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Metro", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "MetroTouch", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Office2007", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Office2010Black", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Office2010Blue", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Office2010Silver", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Outlook", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Silk", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Simple", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Sunset", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Telerik", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Vista", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Web20", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "WebBlue", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Windows7", typeof(RadAjaxLoadingPanel))]
	[EmbeddedSkin("Ajax", "Sequence8", typeof(RadAjaxLoadingPanel))]
	public class RadAjaxLoadingPanel
	{
		/// <summary>
		/// Empty constructor; the class only carries the skin attributes above.
		/// </summary>
		public RadAjaxLoadingPanel()
		{
		}
	}
}
