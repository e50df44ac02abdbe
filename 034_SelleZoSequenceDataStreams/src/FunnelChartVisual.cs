/*
 * Declares the funnel chart as an empty sealed Visual marked IScalarValueVisual and configured
 * only through attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using RsCategoryAttribute = SelleZo.Sequence.DataStreams.ComponentModel.RsCategoryAttribute;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// The gauge and number visuals also implement IScalarValueVisual, but unlike them this one
    /// declares no ComponentController. Instead it names TableToLabelValueDataTranslator as its
    /// translator, alongside CircularVisualFormatter.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmOtherCharts")]
    [DisplayName("CmFunnelChart")]
    [Description("CmFunnelChartVisual")]
    [ToolboxItem(true)] 
    [ToolboxBitmap(typeof(FunnelChartVisual), "Toolbox.Bitmaps.FunnelChartVisual.png")]
    [VisualMetadata("Funnel", 2, 2)]
    [VisualTranslator(typeof(TableToLabelValueDataTranslator))]
    [VisualFormatter(typeof(CircularVisualFormatter))]
    public sealed class FunnelChartVisual : Visual, IScalarValueVisual
    {
    }
}
