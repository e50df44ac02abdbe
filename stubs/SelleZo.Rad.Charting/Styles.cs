// Stand-in for the charting library's style model (SelleZo.Rad.Charting.Styles): visibility, layout
// position and dimensions, margins and paddings, text blocks and the label kinds that carry them, as
// 008's chart wizard reads and sets them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace SelleZo.Rad.Charting.Styles
{
    public enum AlignedPositions
    {
        None,
        Top,
        Bottom,
        Left,
        Right,
        Center,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public enum UnitType
    {
        Pixel,
        Percentage
    }

    /// <summary>A length in pixels or in percent of the containing element.</summary>
    public struct Unit
    {
        public Unit(float value, UnitType type)
        {
            Value = value;
            Type = type;
        }

        public float Value { get; }

        public UnitType Type { get; }

        public static Unit Pixel(float value)
        {
            return new Unit(value, UnitType.Pixel);
        }

        public static Unit Percentage(float value)
        {
            return new Unit(value, UnitType.Percentage);
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture) + (Type == UnitType.Percentage ? "%" : "px");
        }
    }

    /// <summary>Four sides of a box (top, right, bottom, left).</summary>
    public class ChartBoxSides
    {
        public ChartBoxSides(Unit top, Unit right, Unit bottom, Unit left)
        {
            Top = top;
            Right = right;
            Bottom = bottom;
            Left = left;
        }

        public ChartBoxSides(float top, float right, float bottom, float left)
            : this(Unit.Pixel(top), Unit.Pixel(right), Unit.Pixel(bottom), Unit.Pixel(left))
        {
        }

        public Unit Top { get; set; }
        public Unit Right { get; set; }
        public Unit Bottom { get; set; }
        public Unit Left { get; set; }
    }

    public class ChartMargins : ChartBoxSides
    {
        public ChartMargins(Unit top, Unit right, Unit bottom, Unit left) : base(top, right, bottom, left) { }

        public ChartMargins(float top, float right, float bottom, float left) : base(top, right, bottom, left) { }
    }

    public class ChartPaddings : ChartBoxSides
    {
        public ChartPaddings(Unit top, Unit right, Unit bottom, Unit left) : base(top, right, bottom, left) { }

        public ChartPaddings(float top, float right, float bottom, float left) : base(top, right, bottom, left) { }
    }

    public class StyleDimensions
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public ChartMargins Margins { get; set; } = new ChartMargins(0, 0, 0, 0);
        public ChartPaddings Paddings { get; set; } = new ChartPaddings(0, 0, 0, 0);
    }

    /// <summary>Where an element sits: aligned to a side of its container, or at X/Y when not Auto.</summary>
    public class StylePosition
    {
        public AlignedPositions AlignedPosition { get; set; } = AlignedPositions.None;
        public bool Auto { get; set; } = true;
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class Style
    {
        public bool Visible { get; set; } = true;
    }

    public class LayoutStyle : Style
    {
        public StylePosition Position { get; } = new StylePosition();
        public StyleDimensions Dimensions { get; } = new StyleDimensions();
    }

    public class StyleTextProperties
    {
        public Font Font { get; set; }
        public Color Color { get; set; } = Color.Black;
    }

    public class TextAppearance : LayoutStyle
    {
        public StyleTextProperties TextProperties { get; } = new StyleTextProperties();
    }

    public class TextBlock
    {
        public string Text { get; set; } = string.Empty;
        public TextAppearance Appearance { get; } = new TextAppearance();
    }

    /// <summary>A label: the part of the chart that carries a text block.</summary>
    public class ChartBaseLabel
    {
        public TextBlock TextBlock { get; } = new TextBlock();
    }

    public class LabelStyle : LayoutStyle
    {
        public float RotationAngle { get; set; }
        public int Distance { get; set; }
    }

    public class ChartLabel : ChartBaseLabel
    {
        public LabelStyle Appearance { get; } = new LabelStyle();
    }

    public class MarkerStyle : LayoutStyle
    {
        public string Figure { get; set; } = DefaultFigures.Rectangle;
    }

    public class ExtendedLabelStyle : LayoutStyle
    {
        public MarkerStyle ItemMarkerAppearance { get; } = new MarkerStyle();
    }

    /// <summary>A label with a marker beside each of its items (the legend).</summary>
    public class ExtendedLabel : ChartBaseLabel
    {
        public ExtendedLabelStyle Appearance { get; } = new ExtendedLabelStyle();
    }

    public class TickStyle : Style
    {
        public float Length { get; set; } = 4;
    }

    public class GridLineStyle : Style
    {
        public Color Color { get; set; } = Color.Gray;
    }

    /// <summary>The names of the marker figures a legend item can show.</summary>
    public static class DefaultFigures
    {
        public const string Rectangle = "Rectangle";

        public static readonly IList<string> FiguresList = new List<string>
        {
            Rectangle, "Circle", "Ellipse", "Diamond", "Triangle", "Cross", "Star3", "Star4", "Star5", "Star6", "Line", "RoundedRectangle"
        }.AsReadOnly();
    }
}
