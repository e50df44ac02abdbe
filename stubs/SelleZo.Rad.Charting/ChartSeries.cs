// Stand-in for the charting library's series model (SelleZo.Rad.Charting): a series with its type,
// items, bound column names and appearance, and the series' items with their X/Y values, as 008's chart
// wizard edits them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using SelleZo.Rad.Charting.Styles;

namespace SelleZo.Rad.Charting
{
    public class ChartSeriesItem
    {
        public ChartSeriesItem()
        {
        }

        public ChartSeriesItem(double yValue)
        {
            YValue = yValue;
        }

        public string Name { get; set; } = string.Empty;

        /// <summary>Unset values are NaN.</summary>
        public double XValue { get; set; } = double.NaN;
        public double XValue2 { get; set; } = double.NaN;
        public double YValue { get; set; } = double.NaN;
        public double YValue2 { get; set; } = double.NaN;

        public ChartLabel Label { get; } = new ChartLabel();
    }

    public class ChartSeriesItemsCollection : Collection<ChartSeriesItem>
    {
    }

    public class FillStyle
    {
        public Color MainColor { get; set; } = Color.Empty;
        public Color SecondColor { get; set; } = Color.Empty;
    }

    public class LineSeriesStyle
    {
        public Color Color { get; set; } = Color.Empty;
        public float Width { get; set; } = 1f;
    }

    public class SeriesAppearance : Style
    {
        public LabelStyle LabelAppearance { get; } = new LabelStyle();
        public FillStyle FillStyle { get; } = new FillStyle();
        public LineSeriesStyle LineSeriesAppearance { get; } = new LineSeriesStyle();
    }

    public class ChartSeries
    {
        public ChartSeries()
        {
        }

        public ChartSeries(string name, ChartSeriesType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; } = string.Empty;

        public ChartSeriesType Type { get; set; } = ChartSeriesType.Bar;

        public ChartSeriesItemsCollection Items { get; } = new ChartSeriesItemsCollection();

        public SeriesAppearance Appearance { get; } = new SeriesAppearance();

        // The columns of the bound data the items are read from; empty when not bound.
        public string DataXColumn { get; set; } = string.Empty;
        public string DataXColumn2 { get; set; } = string.Empty;
        public string DataYColumn { get; set; } = string.Empty;
        public string DataYColumn2 { get; set; } = string.Empty;
        public string DataLabelsColumn { get; set; } = string.Empty;

        /// <summary>Adds an item with the given Y value.</summary>
        public void AddItem(double value)
        {
            Items.Add(new ChartSeriesItem(value));
        }
    }

    public class ChartSeriesCollection : Collection<ChartSeries>
    {
        public ChartSeries GetByName(string name)
        {
            foreach (ChartSeries series in this)
            {
                if (series.Name == name)
                    return series;
            }
            return null;
        }
    }
}
