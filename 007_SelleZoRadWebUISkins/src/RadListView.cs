namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes under the control name "ListView", one attribute per theme, all naming
    /// this class. A theme name missing from these attributes could not be looked up for the list
    /// view. Keep the names spelled as in the other controls so a theme chosen once matches across
    /// all of them.
    /// </summary>
    [EmbeddedSkin("ListView", "Black", typeof(RadListView))]
    [EmbeddedSkin("ListView", "BlackMetroTouch", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Bootstrap", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Glow", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Material", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Metro", typeof(RadListView))]
    [EmbeddedSkin("ListView", "MetroTouch", typeof(RadListView))]
	[EmbeddedSkin("ListView", "BlackMetroTouch", typeof(RadListView))]
	[EmbeddedSkin("ListView", "Office2007", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Office2010Black", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Office2010Blue", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Office2010Silver", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Outlook", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Silk", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Simple", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Sunset", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Telerik", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Vista", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Web20", typeof(RadListView))]
    [EmbeddedSkin("ListView", "WebBlue", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Windows7", typeof(RadListView))]
    [EmbeddedSkin("ListView", "Sequence8", typeof(RadListView))]
    public class RadListView
    {
    }
}
