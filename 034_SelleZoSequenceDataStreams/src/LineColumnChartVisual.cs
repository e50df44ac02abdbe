/*
 * Declares the combined line-column chart as an empty sealed Visual marked IMultiSeriesChart.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{

    /// <summary>
    /// Its table goes through TableToMultiSeriesTranslator, and MultiSeriesFormatter is the
    /// formatter that Visual.Init creates by reflection when the Formatter property is null.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmLineAreaCharts")]
    [DisplayName("CmLineColumnChart")]
    [Description("CmLineColumnChartVisual")]
    [ToolboxItem(true)] 
    [ToolboxBitmap(typeof(LineColumnChartVisual), "Toolbox.Bitmaps.LineColumnChartVisual.png")]
    [VisualMetadata("MsCombi2d",2,2)]
    [VisualTranslator(typeof(TableToMultiSeriesTranslator))]
    [VisualFormatter(typeof(MultiSeriesFormatter))]
    public sealed class LineColumnChartVisual : Visual, IMultiSeriesChart
    {
    }
}
