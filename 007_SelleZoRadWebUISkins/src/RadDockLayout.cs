/*
 * Carries twenty Dock skin registrations as attributes on an empty class, each tying a skin name
 * to the RadDock type in SelleZo.Rad.Web.UI. This list matches the one on RadDockZone entry for
 * entry, so a change to the Dock skin set has to be made in both places.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI.Skins
{
    // Bootstrap is absent from this list, unlike the Editor lists, so this class carries twenty
    // attributes rather than twenty-one.
    [EmbeddedSkin("Dock", "Black", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Glow", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Material", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Metro", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Office2007", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Outlook", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Silk", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Simple", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Sunset", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Telerik", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Vista", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Web20", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Windows7", typeof(SelleZo.Rad.Web.UI.RadDock))]
    [EmbeddedSkin("Dock", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadDock))]
    public class RadDockLayout
    {
    }
}
