/*
 * Declares the line chart as an empty sealed Visual marked ISingleSeriesChart and configured only
 * through attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// It is grouped under CmLineAreaCharts and uses the same label-value translator and
    /// LineColumnBarFormatter as the bar and column charts.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmLineAreaCharts")]
    [DisplayName("CmLineChart")]
    [Description("CmLineChartVisual")]
    [ToolboxItem(true)] 
    [ToolboxBitmap(typeof(LineChartVisual), "Toolbox.Bitmaps.LineChartVisual.png")]
    [VisualMetadata("Line",2,2)]
    [VisualTranslator(typeof(TableToLabelValueDataTranslator))]
    [VisualFormatter(typeof(LineColumnBarFormatter))]
    public sealed class LineChartVisual : Visual, ISingleSeriesChart
    {
    }
}
