/*
 * Declares the 2D column chart as an empty sealed Visual marked ISingleSeriesChart and configured
 * only by attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Uses the same category, translator and formatter as the bar chart; only its names, bitmap
    /// and VisualMetadata key differ.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmColumnBarCharts")]
    [DisplayName("CmColumn2DChart")]
    [Description("CmColumn2DChartVisual")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Column2DChartVisual), "Toolbox.Bitmaps.Column2DChartVisual.png")]
    [VisualMetadata("Column2d", 2, 2)]
    [VisualTranslator(typeof(TableToLabelValueDataTranslator))]
    [VisualFormatter(typeof(LineColumnBarFormatter))]
    public sealed class Column2DChartVisual : Visual, ISingleSeriesChart
    {
    }
}
