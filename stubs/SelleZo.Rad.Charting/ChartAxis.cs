// Stand-in for the charting library's axes (SelleZo.Rad.Charting, .Charts, .Primitives): an axis with its
// title, scale, manual items and appearance, as 008's chart wizard reads, copies and sets them.
using System;
using System.Collections.ObjectModel;
using SelleZo.Rad.Charting.Primitives;
using SelleZo.Rad.Charting.Styles;

namespace SelleZo.Rad.Charting
{
    /// <summary>A label at a value of the axis; used when the axis does not scale itself.</summary>
    public class ChartAxisItem : ChartBaseLabel
    {
        public ChartAxisItem()
        {
        }

        public ChartAxisItem(string text)
        {
            TextBlock.Text = text;
        }

        public decimal Value { get; set; }
    }

    public class ChartAxisItemsCollection : Collection<ChartAxisItem>
    {
    }

    public class ChartAxisLabel : ChartLabel
    {
    }

    public abstract class ChartAxis
    {
        public ChartAxisVisibility Visible { get; set; } = ChartAxisVisibility.Auto;

        public ChartAxisLabel AxisLabel { get; } = new ChartAxisLabel();

        public AxisStyle Appearance { get; } = new AxisStyle();

        public ChartAxisVisibleValues VisibleValues { get; set; } = ChartAxisVisibleValues.All;

        /// <summary>When set the axis works out its range and step from the data; else MinValue, MaxValue, Step and Items hold.</summary>
        public bool AutoScale { get; set; } = true;

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public double Step { get; set; } = 1;

        public ChartAxisItemsCollection Items { get; } = new ChartAxisItemsCollection();
    }
}

namespace SelleZo.Rad.Charting.Charts
{
    public class ChartXAxis : ChartAxis
    {
        /// <summary>The bound column whose values label the X axis.</summary>
        public string DataLabelsColumn { get; set; } = string.Empty;
    }

    public class ChartYAxis : ChartAxis
    {
    }
}

namespace SelleZo.Rad.Charting.Primitives
{
    /// <summary>The look of an axis: its ticks, labels, grid lines and value format.</summary>
    public class AxisStyle : Style
    {
        public TickStyle MajorTick { get; } = new TickStyle();
        public TickStyle MinorTick { get; } = new TickStyle { Length = 2 };
        public LabelStyle LabelAppearance { get; } = new LabelStyle();
        public TextAppearance TextAppearance { get; } = new TextAppearance();
        public GridLineStyle MajorGridLines { get; } = new GridLineStyle();
        public GridLineStyle MinorGridLines { get; } = new GridLineStyle();
        public ChartValueFormat ValueFormat { get; set; } = ChartValueFormat.General;
    }
}
