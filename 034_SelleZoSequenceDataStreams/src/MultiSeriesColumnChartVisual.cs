/*
 * Declares the multi-series column chart as an empty sealed Visual marked IMultiSeriesChart.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{

    /// <summary>
    /// It uses the same translator and formatter as the area and line-column charts but is filed
    /// under CmColumnBarCharts. Its category, display-name and description strings match resource
    /// keys defined in Rs.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmColumnBarCharts")]
    [DisplayName("CmMultiSeriesColumnChart")]
    [Description("CmMultiSeriesColumnChartVisual")]
    [ToolboxItem(true)] 
    [ToolboxBitmap(typeof(MultiSeriesColumnChartVisual), "Toolbox.Bitmaps.MultiSeriesColumnChartVisual.png")]
    [VisualMetadata("MsColumn2d", 2, 2)]
    [VisualTranslator(typeof(TableToMultiSeriesTranslator))]
    [VisualFormatter(typeof(MultiSeriesFormatter))]
    public sealed class MultiSeriesColumnChartVisual : Visual, IMultiSeriesChart
    {
    }
}
