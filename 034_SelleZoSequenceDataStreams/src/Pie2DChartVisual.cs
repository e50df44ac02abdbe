/*
 * Declares a two-dimensional pie chart visual for the toolbox under the pie-chart category. It has
 * no members. Its attributes pick TableToLabelValueDataTranslator, which carries the label and
 * value property names, and CircularVisualFormatter for the display options.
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
    [RsCategory("CmPieCharts")]
    [System.ComponentModel.DisplayName("CmPie2DChart")]
    [System.ComponentModel.Description("CmPie2DChartVisual")]
    [System.ComponentModel.ToolboxItem(true)]
    [System.Drawing.ToolboxBitmap(typeof(Pie2DChartVisual), "Toolbox.Bitmaps.Pie2DChartVisual.png")]
    [VisualMetadata("Pie2d", 2, 2)]
    [VisualTranslator(typeof(TableToLabelValueDataTranslator))]
    [VisualFormatter(typeof(CircularVisualFormatter))]
    public sealed class Pie2DChartVisual : Visual
    {
    }
}
