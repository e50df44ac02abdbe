using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI.HtmlChart.PlotArea
{
    /// <summary>The HTML chart's plot area: the X axis, the Y axis, further Y axes and the series.</summary>
    public class PlotArea
    {
        private readonly ChartXAxis xAxis = new ChartXAxis();
        private readonly ChartYAxis yAxis = new ChartYAxis();
        private readonly AdditionalYAxes additionalYAxes = new AdditionalYAxes();
        private readonly SeriesCollection series = new SeriesCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ChartXAxis XAxis
        {
            get { return xAxis; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ChartYAxis YAxis
        {
            get { return yAxis; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AdditionalYAxes AdditionalYAxes
        {
            get { return additionalYAxes; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SeriesCollection Series
        {
            get { return series; }
        }
    }

    /// <summary>What every axis has: visibility, direction, range, step and where the other axis crosses it.</summary>
    public abstract class AxisBase
    {
        /// <summary>Null leaves it to the chart (shown).</summary>
        [DefaultValue(null)]
        public bool? Visible { get; set; }

        [DefaultValue(false)]
        public bool Reversed { get; set; }

        [DefaultValue(null)]
        public decimal? MaxValue { get; set; }

        [DefaultValue(null)]
        public decimal? MinValue { get; set; }

        [DefaultValue(null)]
        public decimal? Step { get; set; }

        [DefaultValue(null)]
        public decimal? AxisCrossingValue { get; set; }
    }

    /// <summary>A category label of the X axis.</summary>
    public class AxisItem
    {
        public AxisItem()
        {
        }

        public AxisItem(string labelText)
        {
            LabelText = labelText;
        }

        [DefaultValue("")]
        public string LabelText { get; set; } = string.Empty;
    }

    public class AxisItemCollection : Collection<AxisItem>
    {
    }

    public class ChartXAxis : AxisBase
    {
        private readonly AxisItemCollection items = new AxisItemCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisItemCollection Items
        {
            get { return items; }
        }
    }

    /// <summary>A Y axis; series name it to draw against it.</summary>
    public class AxisY : AxisBase
    {
        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;
    }

    public class ChartYAxis : AxisY
    {
    }

    /// <summary>The Y axes besides the main one.</summary>
    public class AdditionalYAxes : Collection<AxisY>
    {
    }
}
