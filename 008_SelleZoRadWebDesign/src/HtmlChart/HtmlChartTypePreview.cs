/*
 * Draws the HTML chart gallery's tiles and tracks which one is chosen. Each HtmlChartTypePreview
 * paints a small fixed sample of four values, in the style of its chart type, on the tile that
 * ChartPreview draws. The collection subscribes to each tile's Chosen event. It writes the clicked
 * type to the chart and then moves the highlight, so only tiles of that type show as selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.UI.Design
{
    /// <summary>
    /// A tile of the HTML chart wizard's chart-type gallery: a sketch of the chart kind and its name.
    /// Clicking it makes it the chosen type of its collection.
    /// </summary>
    public class HtmlChartTypePreview : SelleZo.Rad.Charting.Design.ChartPreview
    {
        public HtmlChartTypePreview(RadHtmlChartType chartType, int width, int height)
            : base(width, height)
        {
            ChartType = chartType;
        }

        public RadHtmlChartType ChartType { get; }

        protected override string Caption
        {
            get { return ChartType.ToString(); }
        }

        protected override void PaintPicture(Graphics g, Rectangle bounds)
        {
            // The sketch uses its own area, 8 px in from the sides and leaving room at the bottom
            // for the caption.
            Rectangle area = new Rectangle(8, 6, Width - 16, Height - 30);
            using (Brush brush = new SolidBrush(Color.SteelBlue))
            using (Pen pen = new Pen(Color.SteelBlue, 2))
            {
                // Sample values are scaled against 5, the largest of them, so the tallest mark
                // fills the area. With an area 50 px high, the value 3 gives 30 px.
                int[] values = { 3, 5, 2, 4 };
                switch (ChartType)
                {
                    case RadHtmlChartType.Pie:
                    case RadHtmlChartType.Donut:
                        // The pie is a square the height of the area, centred horizontally. Its
                        // 270 degree sweep leaves one quarter open.
                        g.FillPie(brush, area.Left + (area.Width - area.Height) / 2, area.Top, area.Height, area.Height, 0, 270);
                        if (ChartType == RadHtmlChartType.Donut)
                            g.FillEllipse(Selected ? SystemBrushes.Highlight : SystemBrushes.Window, area.Left + (area.Width - area.Height / 2) / 2, area.Top + area.Height / 4, area.Height / 2, area.Height / 2);
                        break;
                    case RadHtmlChartType.HorizontalBar:
                    case RadHtmlChartType.HorizontalStackedBar:
                        for (int i = 0; i < values.Length; i++)
                            g.FillRectangle(brush, area.Left, area.Top + i * area.Height / values.Length + 1, area.Width * values[i] / 5, area.Height / values.Length - 2);
                        break;
                    case RadHtmlChartType.Bar:
                    case RadHtmlChartType.StackedBar:
                        for (int i = 0; i < values.Length; i++)
                        {
                            int h = area.Height * values[i] / 5;
                            g.FillRectangle(brush, area.Left + i * area.Width / values.Length + 1, area.Bottom - h, area.Width / values.Length - 2, h);
                        }
                        break;
                    case RadHtmlChartType.Bubble:
                    case RadHtmlChartType.Scatter:
                        for (int i = 0; i < values.Length; i++)
                        {
                            // Bubble radii grow with the value, up to 4 + 2 × 5 = 14 px for the
                            // largest, while scatter points are all 3 px. Centres sit at fifths of
                            // the width, from 1/5 to 4/5.
                            int r = ChartType == RadHtmlChartType.Bubble ? 4 + 2 * values[i] : 3;
                            g.FillEllipse(brush, area.Left + (i + 1) * area.Width / (values.Length + 1) - r, area.Bottom - area.Height * values[i] / 5 - r, 2 * r, 2 * r);
                        }
                        break;
                    // Every other type, the line and area kinds among them, gets four points
                    // spread from the left edge to the right edge in steps of a third of the
                    // width.
                    default:
                        Point[] points = new Point[values.Length];
                        for (int i = 0; i < values.Length; i++)
                            points[i] = new Point(area.Left + i * area.Width / (values.Length - 1), area.Bottom - area.Height * values[i] / 5);
                        if (ChartType == RadHtmlChartType.Area || ChartType == RadHtmlChartType.StackedArea)
                        {
                            // The area is closed by adding the bottom-right and bottom-left
                            // corners, so the polygon runs along the line and back along the
                            // bottom.
                            List<Point> polygon = new List<Point>(points);
                            polygon.Add(new Point(area.Right, area.Bottom));
                            polygon.Add(new Point(area.Left, area.Bottom));
                            g.FillPolygon(brush, polygon.ToArray());
                        }
                        else
                        {
                            g.DrawLines(pen, points);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The HTML chart wizard's chart-type gallery: choosing a tile sets the chart's HtmlChartType;
    /// one tile is selected at a time.
    /// </summary>
    public class HtmlChartTypePreviewCollection
    {
        private readonly RadHtmlChart chart;
        private readonly List<HtmlChartTypePreview> list = new List<HtmlChartTypePreview>();
        private RadHtmlChartType? selectedChartType;

        public HtmlChartTypePreviewCollection(RadHtmlChart chart)
        {
            this.chart = chart;
        }

        public List<HtmlChartTypePreview> List
        {
            get { return list; }
        }

        public RadHtmlChartType? SelectedChartType
        {
            get { return selectedChartType; }
            set
            {
                // A null value clears the highlight from every tile; otherwise every tile whose
                // type equals the value is highlighted.
                selectedChartType = value;
                foreach (HtmlChartTypePreview preview in list)
                    preview.Selected = value.HasValue && preview.ChartType == value.Value;
            }
        }

        public void Add(HtmlChartTypePreview preview)
        {
            preview.Chosen += Preview_Chosen;
            list.Add(preview);
        }

        private void Preview_Chosen(object sender, EventArgs e)
        {
            RadHtmlChartType type = ((HtmlChartTypePreview)sender).ChartType;
            // The chart's property is set directly; with no chart, only the highlight moves.
            if (chart != null)
                chart.HtmlChartType = type;
            SelectedChartType = type;
        }
    }
}
