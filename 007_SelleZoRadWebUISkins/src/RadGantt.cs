/*
 * Maps twenty-one skin names to the Gantt control through attributes on a class with no members,
 * each carrying the RadGantt type from SelleZo.Rad.Web.UI.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The class body is empty, so changing the supported Gantt skins means editing this attribute
    // list and nothing else. The skin count is the line count: the twenty Dock names plus
    // Bootstrap, twenty-one in all.
    [EmbeddedSkin("Gantt", "Black", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Glow", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Material", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Metro", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Office2007", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Outlook", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Silk", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Simple", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Sunset", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Telerik", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Vista", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Web20", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Windows7", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    [EmbeddedSkin("Gantt", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadGantt))]
    public class RadGantt
    {
    }
}
