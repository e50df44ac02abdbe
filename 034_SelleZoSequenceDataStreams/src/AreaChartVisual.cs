/*
 * Declares the area chart as an empty sealed Visual that is configured only through attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Pairs the multi-series table translator with MultiSeriesFormatter, which Visual.Init creates
    /// by reflection if the Formatter property is still null.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmLineAreaCharts")]
    [DisplayName("CmAreaChart")]
    [Description("CmAreaChartVisual")]
    [ToolboxItem(true)] 
    [ToolboxBitmap(typeof(AreaChartVisual), "Toolbox.Bitmaps.AreaChartVisual.png")]
    [VisualMetadata("MSArea", 2, 2)]
    [VisualTranslator(typeof(TableToMultiSeriesTranslator))]
    [VisualFormatter(typeof(MultiSeriesFormatter))]
    public sealed class AreaChartVisual : Visual
    {
    }
}
