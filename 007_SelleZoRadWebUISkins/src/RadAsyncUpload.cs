/*
 * Tags an otherwise empty class with 21 EmbeddedSkin entries, each tied to
 * SelleZo.Rad.Web.UI.RadAsyncUpload. They pair the group name "Upload" with skin names from Black
 * to Sequence8. There is no state or behavior here. The entries are metadata, reached through
 * reflection on this type.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
	// Skin names are plain string literals, so a misspelt name still compiles and simply yields
	// another entry. The group string and the fully qualified type argument repeat unchanged on
	// every line.
	[EmbeddedSkin("Upload", "Black", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Glow", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Material", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Metro", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Office2007", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Outlook", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Silk", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Simple", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Sunset", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Telerik", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Vista", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Web20", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Windows7", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	[EmbeddedSkin("Upload", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadAsyncUpload))]
	public class RadAsyncUpload
	{
		// Explicit empty constructor. Removing it changes nothing while no other constructor is
		// declared.
		public RadAsyncUpload()
		{
		}
	}
}
