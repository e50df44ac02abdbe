/*
 * Registers 19 embedded skins by attribute on an empty class. Each skin goes under the "Upload"
 * key against the RadUpload control type in SelleZo.Rad.Web.UI, even though the class here is
 * named RadProgressManager.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The upload skin file declares every line here with the same key, name and type. That file
    // also adds Bootstrap. Bootstrap and Material, which the tree and wizard files list, are
    // absent here.
    [EmbeddedSkin("Upload", "Black", typeof(SelleZo.Rad.Web.UI.RadUpload))]
    [EmbeddedSkin("Upload", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadUpload))]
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
    public class RadProgressManager
    {
    }
}
