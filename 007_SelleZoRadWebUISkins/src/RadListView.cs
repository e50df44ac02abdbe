namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes under the control name "ListView", one attribute per theme, all naming
    /// the list view control. A theme name missing from these attributes could not be looked up for the list
    /// view. Keep the names spelled as in the other controls so a theme chosen once matches across
    /// all of them.
    /// </summary>
    [EmbeddedSkin("ListView", "Black", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Glow", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Material", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Metro", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadListView))]
	[EmbeddedSkin("ListView", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadListView))]
	[EmbeddedSkin("ListView", "Office2007", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Outlook", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Silk", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Simple", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Sunset", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Telerik", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Vista", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Web20", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Windows7", typeof(SelleZo.Rad.Web.UI.RadListView))]
    [EmbeddedSkin("ListView", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadListView))]
    public class RadListView
    {
    }
}
