// Stand-in for the charting library's chart model (SelleZo.Rad.Charting): the chart with its series,
// plot area, title, legend, skin and palettes, and the component interface of the controls that host a
// chart, as 008's chart wizard and palette editor use them.
using System;
using System.Collections.Generic;
using SelleZo.Rad.Charting.Data;
using SelleZo.Rad.Charting.DataBinding;
using SelleZo.Rad.Charting.Primitives;
using SelleZo.Rad.Charting.RadControls;
using SelleZo.Rad.Charting.Styles;
using SelleZo.Rad.Charting.Styles.Skins;

namespace SelleZo.Rad.Charting
{
    public enum ChartSeriesType
    {
        Bar,
        StackedBar,
        StackedBar100,
        Line,
        StackedLine,
        Area,
        StackedArea,
        StackedArea100,
        Pie,
        Point,
        Gantt,
        Bezier,
        Spline,
        StackedSpline,
        SplineArea,
        StackedSplineArea,
        StackedSplineArea100,
        Bubble
    }

    public enum ChartSeriesOrientation
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Whether an axis is drawn. The X axis is switched with True/False and the Y axes with
    /// Visible/Hidden; Auto draws the axis when it has something to show.
    /// </summary>
    public enum ChartAxisVisibility
    {
        Auto,
        True,
        False,
        Visible,
        Hidden
    }

    public enum ChartAxisVisibleValues
    {
        All,
        Positive,
        Negative
    }

    public enum ChartValueFormat
    {
        None,
        General,
        Number,
        Currency,
        Percent,
        Exponential,
        ShortDate,
        LongDate,
        ShortTime,
        LongTime
    }

    public enum TableRenderType
    {
        Default,
        Aligned,
        Flat
    }

    /// <summary>A control or component that hosts a chart (the web chart control).</summary>
    public interface IChartComponent
    {
        Chart Chart { get; }

        object Clone();
    }

    public class ChartTitle : ChartLabel
    {
    }

    public class ChartLegend : ExtendedLabel
    {
    }

    public class ChartAppearance : LayoutStyle
    {
    }

    public class Chart
    {
        private string skin = string.Empty;

        public Chart()
        {
            PlotArea = new ChartPlotArea();
            DataManager = new ChartDataManager(this);
            Appearance.Dimensions.Width = 400f;
            Appearance.Dimensions.Height = 300f;
            Legend.Appearance.Position.AlignedPosition = AlignedPositions.Right;
            ChartTitle.Appearance.Position.AlignedPosition = AlignedPositions.Top;
            ChartTitle.TextBlock.Text = "Chart";
        }

        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();

        public ChartPlotArea PlotArea { get; }

        public ChartTitle ChartTitle { get; } = new ChartTitle();

        public ChartLegend Legend { get; } = new ChartLegend();

        public ChartAppearance Appearance { get; } = new ChartAppearance();

        public ChartDataManager DataManager { get; }

        /// <summary>The column whose values split the bound rows into one series per value.</summary>
        public string DataGroupColumn { get; set; } = string.Empty;

        public ChartSeriesType DefaultType { get; set; } = ChartSeriesType.Bar;

        public ChartSeriesOrientation SeriesOrientation { get; set; } = ChartSeriesOrientation.Vertical;

        public bool AutoLayoutWrapper { get; set; }

        public bool AutoTextWrapWrapper { get; set; }

        public CustomPalettesCollection CustomPalettes { get; } = new CustomPalettesCollection();

        /// <summary>The name of the skin applied to the chart; empty for none.</summary>
        public string Skin
        {
            get { return skin; }
            set { skin = ChartSkin.IsEmpty(value) ? string.Empty : value; }
        }

        /// <summary>Takes the skin off the given chart.</summary>
        public void ClearSkin(Chart chart)
        {
            chart.skin = string.Empty;
        }
    }
}

namespace SelleZo.Rad.Charting.RadControls
{
    /// <summary>The area the series are drawn in, with its axes and values table.</summary>
    public class ChartPlotArea
    {
        public ChartPlotArea()
        {
            XAxis = new Charts.ChartXAxis();
            YAxis = new Charts.ChartYAxis();
            YAxis2 = new Charts.ChartYAxis();
            YAxis2.Visible = ChartAxisVisibility.Hidden;
        }

        public Charts.ChartXAxis XAxis { get; }

        public Charts.ChartYAxis YAxis { get; }

        public Charts.ChartYAxis YAxis2 { get; }

        public ChartDataTable DataTable { get; } = new ChartDataTable();

        public LayoutStyle Appearance { get; } = new LayoutStyle();
    }
}

namespace SelleZo.Rad.Charting.Data
{
    public class ChartDataTableAppearance : LayoutStyle
    {
        public TableRenderType RenderType { get; set; } = TableRenderType.Default;
    }

    /// <summary>The table of series values drawn under the plot area.</summary>
    public class ChartDataTable
    {
        public bool Visible { get; set; }

        public ChartDataTableAppearance Appearance { get; } = new ChartDataTableAppearance();
    }
}
