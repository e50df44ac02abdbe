/*
 * Declares the HtmlChart skin set as twenty-one attributes on an empty class, each linking a skin
 * name to RadHtmlChart in SelleZo.Rad.Web.UI. Nothing in the class runs; it serves only to hold
 * attribute metadata.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // This skin list is identical to the Grid and Gantt lists, so a skin added to those lists but
    // not to this one leaves HtmlChart without that pairing. Note that the first string is
    // HtmlChart, not the class name RadHtmlChart.
    [EmbeddedSkin("HtmlChart", "Black", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Glow", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Material", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Metro", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Office2007", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Outlook", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Silk", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Simple", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Sunset", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Telerik", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Vista", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Web20", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Windows7", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    [EmbeddedSkin("HtmlChart", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadHtmlChart))]
    public class RadHtmlChart
    {
    }
}
