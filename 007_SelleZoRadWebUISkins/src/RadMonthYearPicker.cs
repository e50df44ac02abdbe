/*
 * Registers 21 theme names, one EmbeddedSkin attribute each, on an empty class. The control name
 * is "Calendar", not a name taken from the class.
 */
namespace SelleZo.Rad.Web.UI.Skins
{
    // The typeof argument is not qualified, so it resolves to the RadMonthYearPicker class
    // declared below in this Skins namespace. Here Simple comes before Silk, the reverse of the
    // other files. Each of the 21 names still appears exactly once, so the set is the same.
    [EmbeddedSkin("Calendar", "Black", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "BlackMetroTouch", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Bootstrap", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Glow", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Material", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Metro", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "MetroTouch", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Office2007", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Office2010Black", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Office2010Blue", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Office2010Silver", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Outlook", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Simple", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Silk", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Sunset", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Telerik", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Vista", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Web20", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "WebBlue", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Windows7", typeof(RadMonthYearPicker))]
    [EmbeddedSkin("Calendar", "Sequence8", typeof(RadMonthYearPicker))]
    public class RadMonthYearPicker
    {
    }
}
