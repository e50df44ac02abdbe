using System.ComponentModel;
using System.Web.UI;
using SelleZo.Rad.Web.UI.HtmlChart;
using SelleZo.Rad.Web.UI.HtmlChart.PlotArea;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The chart kinds the HTML chart's wizard offers; Bar is vertical, HorizontalBar horizontal.</summary>
    public enum RadHtmlChartType
    {
        Area,
        Bar,
        Bubble,
        Donut,
        HorizontalBar,
        HorizontalStackedBar,
        Line,
        Pie,
        Scatter,
        ScatterLine,
        StackedArea,
        StackedBar
    }

    /// <summary>The HTML chart: its layout, its chart kind and its plot area (axes and series).</summary>
    public partial class RadHtmlChart
    {
        private readonly PlotArea plotArea = new PlotArea();

        [DefaultValue(ChartLayout.Default)]
        public ChartLayout Layout
        {
            get { return (ChartLayout)(ViewState["Layout"] ?? ChartLayout.Default); }
            set { ViewState["Layout"] = value; }
        }

        /// <summary>The chart kind chosen in the wizard; null until one is chosen.</summary>
        [Browsable(false)]
        public RadHtmlChartType? HtmlChartType
        {
            get { return (RadHtmlChartType?)ViewState["HtmlChartType"]; }
            set { ViewState["HtmlChartType"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PlotArea PlotArea
        {
            get { return plotArea; }
        }

        /// <summary>The chart kind the first series of the plot area draws; null when there is no series.</summary>
        public RadHtmlChartType? GetHtmlChartTypeByFirstSeries()
        {
            if (plotArea.Series.Count == 0)
                return null;
            return plotArea.Series[0].HtmlChartType;
        }
    }
}
