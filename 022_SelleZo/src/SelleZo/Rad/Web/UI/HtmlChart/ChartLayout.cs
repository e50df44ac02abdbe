namespace SelleZo.Rad.Web.UI.HtmlChart
{
    /// <summary>How the HTML chart lays out its series: on category/value axes, as bars, or as a pie.</summary>
    public enum ChartLayout
    {
        Default,
        Bar,
        Pie
    }
}
