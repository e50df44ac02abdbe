/*
 * Declares a two-dimensional stacked column chart visual for the toolbox under the column and bar
 * category, marked with IStackedChart. It has no members. Its attributes choose
 * TableToMultiSeriesTranslator for the data and MultiSeriesFormatter for the display options.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using RsCategoryAttribute = SelleZo.Sequence.DataStreams.ComponentModel.RsCategoryAttribute;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [DataContract]
    [RsCategory("CmColumnBarCharts")]
    [System.ComponentModel.DisplayName("CmStackedColumn2DChart")]
    [System.ComponentModel.Description("CmStackedColumn2DChartVisual")]
    [System.ComponentModel.ToolboxItem(true)]
    [System.Drawing.ToolboxBitmap(typeof(StackedColumn2DChartVisual), "Toolbox.Bitmaps.StackedColumn2DChartVisual.png")]
    [VisualMetadata("StackedColumn2d", 2, 2)]
    [VisualTranslator(typeof(TableToMultiSeriesTranslator))]
    [VisualFormatter(typeof(MultiSeriesFormatter))]
    public sealed class StackedColumn2DChartVisual : Visual, IStackedChart
    {
    }
}
