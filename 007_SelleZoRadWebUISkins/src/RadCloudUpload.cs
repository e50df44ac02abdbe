/*
 * Decorates an empty class with 21 EmbeddedSkin attributes for the group "CloudUpload", each
 * naming one skin and typeof(RadCloudUpload). No logic runs here. The list matters only to code
 * that reads the attributes by reflection.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	/// <summary>
	/// The bare name RadCloudUpload binds to the class declared below. Name lookup checks
	/// SelleZo.Rad.Web.UI.Skins before the enclosing SelleZo.Rad.Web.UI namespace.
	/// </summary>
	[EmbeddedSkin("CloudUpload", "Black", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "BlackMetroTouch", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Bootstrap", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Glow", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Material", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Metro", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "MetroTouch", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Office2007", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Office2010Black", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Office2010Blue", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Office2010Silver", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Outlook", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Silk", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Simple", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Sunset", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Telerik", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Vista", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Web20", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "WebBlue", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Windows7", typeof(RadCloudUpload))]
	[EmbeddedSkin("CloudUpload", "Sequence8", typeof(RadCloudUpload))]
	public class RadCloudUpload
	{
		/// <summary>
		/// Constructor with no work to do, matching the implicit default.
		/// </summary>
		public RadCloudUpload()
		{
		}
	}
}
