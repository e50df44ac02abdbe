/*
 * Defines the series kinds an HTML chart can draw, all sharing a name and the name of a Y axis.
 * Each kind maps itself to a RadHtmlChartType through an internal override, and the column, bar
 * and area kinds choose their stacked variant from a Stacked flag. The collection holds series of
 * any kind in order.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI.HtmlChart.PlotArea
{
    /// <summary>A series of the HTML chart; each kind tells which chart kind it draws.</summary>
    public abstract class SeriesBase
    {
        /// <summary>
        /// Starts as an empty string, not null, which matches its DefaultValue.
        /// </summary>
        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        /// <summary>The name of the Y axis the series is drawn against; empty for the main one.</summary>
        [DefaultValue("")]
        public string AxisName { get; set; } = string.Empty;

        /// <summary>
        /// Each concrete series maps itself to one chart type, and the chart reads that type
        /// internally.
        /// </summary>
        internal abstract RadHtmlChartType HtmlChartType { get; }
    }

    /// <summary>Vertical bars.</summary>
    public class ColumnSeries : SeriesBase
    {
        [DefaultValue(false)]
        public bool Stacked { get; set; }

        internal override RadHtmlChartType HtmlChartType
        {
            // A column series maps to the Bar types, and a stacked one maps to StackedBar.
            get { return Stacked ? RadHtmlChartType.StackedBar : RadHtmlChartType.Bar; }
        }
    }

    /// <summary>Horizontal bars.</summary>
    public class BarSeries : SeriesBase
    {
        [DefaultValue(false)]
        public bool Stacked { get; set; }

        internal override RadHtmlChartType HtmlChartType
        {
            // A horizontal bar series maps to the HorizontalBar types, and a stacked one maps to
            // HorizontalStackedBar.
            get { return Stacked ? RadHtmlChartType.HorizontalStackedBar : RadHtmlChartType.HorizontalBar; }
        }
    }

    public class AreaSeries : SeriesBase
    {
        [DefaultValue(false)]
        public bool Stacked { get; set; }

        internal override RadHtmlChartType HtmlChartType
        {
            // A stacked area series maps to StackedArea, otherwise to Area.
            get { return Stacked ? RadHtmlChartType.StackedArea : RadHtmlChartType.Area; }
        }
    }

    public class LineSeries : SeriesBase
    {
        internal override RadHtmlChartType HtmlChartType
        {
            get { return RadHtmlChartType.Line; }
        }
    }

    public class PieSeries : SeriesBase
    {
        internal override RadHtmlChartType HtmlChartType
        {
            get { return RadHtmlChartType.Pie; }
        }
    }

    public class DonutSeries : SeriesBase
    {
        internal override RadHtmlChartType HtmlChartType
        {
            get { return RadHtmlChartType.Donut; }
        }
    }

    public class BubbleSeries : SeriesBase
    {
        internal override RadHtmlChartType HtmlChartType
        {
            get { return RadHtmlChartType.Bubble; }
        }
    }

    public class ScatterSeries : SeriesBase
    {
        internal override RadHtmlChartType HtmlChartType
        {
            get { return RadHtmlChartType.Scatter; }
        }
    }

    public class ScatterLineSeries : SeriesBase
    {
        internal override RadHtmlChartType HtmlChartType
        {
            get { return RadHtmlChartType.ScatterLine; }
        }
    }

    /// <summary>
    /// Accepts any SeriesBase kind and keeps them in the order they were added.
    /// </summary>
    public class SeriesCollection : Collection<SeriesBase>
    {
    }
}
