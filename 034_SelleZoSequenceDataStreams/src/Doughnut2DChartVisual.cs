/*
 * Declares the 2D doughnut chart as an empty sealed Visual that is configured only through
 * attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Feeds label-value translated data to CircularVisualFormatter, the default formatter that
    /// Visual.Init creates when none is set. It is grouped under CmPieCharts.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmPieCharts")]
    [DisplayName("CmDoughnut2DChart")]
    [Description("CmDoughnut2DChartVisual")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Doughnut2DChartVisual), "Toolbox.Bitmaps.Doughnut2DChartVisual.png")]
    [VisualMetadata("Doughnut2d", 2, 2)]
    [VisualTranslator(typeof(TableToLabelValueDataTranslator))]
    [VisualFormatter(typeof(CircularVisualFormatter))]
    public sealed class Doughnut2DChartVisual : Visual
    {
    }
}
