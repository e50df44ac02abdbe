namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// Upload skins: 21 entries under the group name "Upload". These are the same skin names in the
	/// same order as the loading panel, so keep the lists aligned when adding or removing a skin.
	/// </summary>
	[EmbeddedSkin("Upload", "Black", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "BlackMetroTouch", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Bootstrap", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Glow", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Material", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Metro", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "MetroTouch", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Office2007", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Office2010Black", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Office2010Blue", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Office2010Silver", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Outlook", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Silk", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Simple", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Sunset", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Telerik", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Vista", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Web20", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "WebBlue", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Windows7", typeof(RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Sequence8", typeof(RadAsyncUpload))]
	public class RadAsyncUpload
	{
		/// <summary>
		/// Empty constructor; the class exists only to carry its attributes.
		/// </summary>
		public RadAsyncUpload()
		{
		}
	}
}
