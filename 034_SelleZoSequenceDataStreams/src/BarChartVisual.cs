/*
 * Declares the bar chart as an empty sealed Visual, marked ISingleSeriesChart and configured only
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
    /// Data goes through TableToLabelValueDataTranslator, and LineColumnBarFormatter becomes the
    /// default formatter that Visual.Init creates when none is set.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmColumnBarCharts")]
    [DisplayName("CmBarChart")]
    [Description("CmBarChartVisual")]
    [ToolboxItem(true)] 
    [ToolboxBitmap(typeof(BarChartVisual), "Toolbox.Bitmaps.BarChartVisual.png")]
    [VisualMetadata("Bar2d",2,2)]
    [VisualTranslator(typeof(TableToLabelValueDataTranslator))]
    [VisualFormatter(typeof(LineColumnBarFormatter))]
    public sealed class BarChartVisual : Visual, ISingleSeriesChart
    {
    }
}
