/*
 * Registers 20 embedded skins under the "Upload" key against the RadUpload control type in
 * SelleZo.Rad.Web.UI, using an empty class that only carries the attributes.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The list has Bootstrap but not Material, so it is one name short of the tree and wizard
    // sets. The RadProgressManager class in this namespace also declares the other 19 names with
    // the same key and type, and changing a name here does not change that copy.
    [EmbeddedSkin("Upload", "Black", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Glow", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Metro", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Office2007", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Outlook", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Silk", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Simple", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Sunset", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Telerik", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Vista", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Web20", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Windows7", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    public class RadUpload
    {
    }
}
