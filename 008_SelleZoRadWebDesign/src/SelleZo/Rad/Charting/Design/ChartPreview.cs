/*
 * Provides the clickable tiles and tile collections shared by the chart wizard's galleries.
 * ChartPreview draws the background, caption and border, leaves the picture to subclasses, and
 * raises Chosen when clicked. A ChartPreviewCollection subscribes to that event for each tile it
 * adds. It writes the tile's value to the chart through a PropertyDescriptor, then highlights
 * every tile with an equal value. Subclasses only say which value a tile stands for, and the
 * collection owns its tiles and disposes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Charting.Design
{
    /// <summary>
    /// A tile of the chart wizard's galleries. Clicking it makes it the chosen one of its
    /// collection, which writes its value to the chart.
    /// </summary>
    public abstract class ChartPreview : Control
    {
        private bool selected;

        protected ChartPreview(int width, int height)
        {
            // Double buffering, with all painting done in WM_PAINT, avoids flicker. ResizeRedraw
            // repaints the whole tile when its size changes.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Size = new Size(width, height);
            Cursor = Cursors.Hand;
        }

        internal event EventHandler Chosen;

        /// <summary>The text under the tile.</summary>
        protected abstract string Caption { get; }

        public bool Selected
        {
            get { return selected; }
            set
            {
                // The tile repaints on every set, even when the value does not change.
                selected = value;
                Invalidate();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Chosen fires after the base click handling. It is internal, so only code in this
            // assembly, such as the collections, can subscribe.
            EventHandler handler = Chosen;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // One pixel is taken off each size because DrawRectangle paints the right and bottom
            // edges at x + width and y + height.
            Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            e.Graphics.Clear(selected ? SystemColors.Highlight : SystemColors.Window);
            // The picture sits 4 px in from the edges and leaves the bottom 24 px free for the 20
            // px caption strip.
            Rectangle picture = new Rectangle(4, 4, Width - 8, Height - 24);
            PaintPicture(e.Graphics, picture);
            TextRenderer.DrawText(e.Graphics, Caption, Font, new Rectangle(0, Height - 20, Width, 20),
                selected ? SystemColors.HighlightText : SystemColors.WindowText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            // The border is drawn last so the picture cannot cover it.
            e.Graphics.DrawRectangle(selected ? SystemPens.HighlightText : SystemPens.ControlDark, bounds);
        }

        protected abstract void PaintPicture(Graphics graphics, Rectangle bounds);
    }

    /// <summary>
    /// The tiles of one gallery of the chart wizard: choosing a tile writes its value to the chart
    /// through the chart's property (so the designer sees the change); one tile is selected at a time.
    /// </summary>
    public abstract class ChartPreviewCollection<T> : IDisposable where T : ChartPreview
    {
        private readonly List<T> list = new List<T>();
        private readonly PropertyDescriptor property;

        protected ChartPreviewCollection(Chart chart, PropertyDescriptor property)
        {
            Chart = chart;
            this.property = property;
        }

        protected Chart Chart { get; }

        public List<T> List
        {
            get { return list; }
        }

        public void Add(T preview)
        {
            preview.Chosen += Preview_Chosen;
            list.Add(preview);
        }

        protected abstract object ValueOf(T preview);

        protected void Select(object value)
        {
            // Equals(object, object) compares the boxed values, so enum members and strings match
            // by value, not by reference.
            foreach (T preview in list)
                preview.Selected = Equals(ValueOf(preview), value);
        }

        private void Preview_Chosen(object sender, EventArgs e)
        {
            object value = ValueOf((T)sender);
            // The value goes through the property descriptor so the designer sees the change.
            // Without a descriptor, only the highlight moves.
            if (property != null)
                property.SetValue(Chart, value);
            Select(value);
        }

        public void Dispose()
        {
            // Each tile is unhooked before it is disposed, and the list is emptied, so a disposed
            // collection holds no tiles.
            foreach (T preview in list)
            {
                preview.Chosen -= Preview_Chosen;
                preview.Dispose();
            }
            list.Clear();
        }
    }

    /// <summary>A tile of the chart-type gallery: the type's picture and name.</summary>
    public class ChartTypePreview : ChartPreview
    {
        private readonly Image image;

        public ChartTypePreview(Image image, ChartSeriesType chartType, int width, int height)
            : base(width, height)
        {
            this.image = image;
            ChartType = chartType;
        }

        public ChartSeriesType ChartType { get; }

        protected override string Caption
        {
            get { return ChartType.ToString(); }
        }

        protected override void PaintPicture(Graphics graphics, Rectangle bounds)
        {
            // A tile without an image shows only its background, caption and border.
            if (image != null)
                graphics.DrawImage(image, bounds);
        }
    }

    /// <summary>The chart-type gallery; its value is the chart's DefaultType.</summary>
    public class ChartTypePreviewCollection : ChartPreviewCollection<ChartTypePreview>
    {
        private ChartSeriesType selectedChartType;

        public ChartTypePreviewCollection(Chart chart, PropertyDescriptor property)
            : base(chart, property)
        {
        }

        public ChartSeriesType SelectedChartType
        {
            get { return selectedChartType; }
            set
            {
                selectedChartType = value;
                // Setting the type only moves the highlight; nothing is written to the chart.
                Select(value);
            }
        }

        protected override object ValueOf(ChartTypePreview preview)
        {
            return preview.ChartType;
        }
    }

    /// <summary>A tile of the skin gallery: the chart drawn small (its first series as bars) and the skin's name.</summary>
    public class ChartSkinPreview : ChartPreview
    {
        private readonly Chart chart;

        public ChartSkinPreview(Chart chart, int width, int height, string skinName)
            : base(width, height)
        {
            this.chart = chart;
            SkinName = skinName;
        }

        public string SkinName { get; }

        protected override string Caption
        {
            get { return chart.ChartTitle.TextBlock.Text; }
        }

        protected override void PaintPicture(Graphics graphics, Rectangle bounds)
        {
            // Nothing is drawn unless the first series has items.
            if (chart.Series.Count == 0 || chart.Series[0].Items.Count == 0)
                return;
            ChartSeriesItemsCollection items = chart.Series[0].Items;
            double max = 0;
            // NaN values are skipped and the maximum starts at 0, so if no value is positive,
            // nothing is drawn.
            foreach (ChartSeriesItem item in items)
                if (!double.IsNaN(item.YValue) && item.YValue > max)
                    max = item.YValue;
            if (max <= 0)
                return;
            // Bars share the width equally in whole pixels. For example, 92 px and 4 items give 23
            // px slots, each with a 21 px bar starting 1 px in. A value half the maximum in a 56
            // px high picture is 28 px tall. Math.Max keeps a bar at least 1 px wide when slots
            // are 2 px or narrower.
            int width = bounds.Width / items.Count;
            for (int i = 0; i < items.Count; i++)
            {
                double value = double.IsNaN(items[i].YValue) ? 0 : items[i].YValue;
                int height = (int)(bounds.Height * value / max);
                // The series fill colour is used when set; otherwise the bars are SteelBlue.
                Color color = chart.Series[0].Appearance.FillStyle.MainColor;
                using (Brush brush = new SolidBrush(color.IsEmpty ? Color.SteelBlue : color))
                    graphics.FillRectangle(brush, bounds.Left + i * width + 1, bounds.Bottom - height, Math.Max(1, width - 2), height);
            }
        }
    }

    /// <summary>The skin gallery; its value is the chart's Skin.</summary>
    public class ChartSkinPreviewCollection : ChartPreviewCollection<ChartSkinPreview>
    {
        private string selectedSkin;

        public ChartSkinPreviewCollection(Chart chart, PropertyDescriptor property)
            : base(chart, property)
        {
        }

        public string SelectedSkin
        {
            get { return selectedSkin; }
            set
            {
                selectedSkin = value;
                // The field keeps null, but the tiles are compared against an empty string
                // instead.
                Select(value ?? string.Empty);
            }
        }

        protected override object ValueOf(ChartSkinPreview preview)
        {
            return preview.SkinName;
        }
    }
}
