/*
 * Declares the angular gauge visual as a sealed, empty subclass of Visual. All of its behaviour
 * comes from the base class and the attributes stacked on it.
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
    /// It names GaugeVisualBinding as its runtime binding controller, and a design-time binding by
    /// type-name string, where the base Visual names ChartVisualBinding. It declares no translator,
    /// and GaugeFormatter is what Visual.Init instantiates when no formatter is set.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmOtherCharts")]
    [DisplayName("CmAngularGaugeChart")]
    [Description("CmAngularGaugeChartVisual")]
    [ToolboxItem(true)] 
    [ToolboxBitmap(typeof(AngularGaugeVisual), "Toolbox.Bitmaps.AngularGaugeVisual.png")]
    [VisualMetadata("AngularGauge", 2, 2)]
    [ComponentController(
            typeof(GaugeVisualBinding), typeof(IVisualBinding)
        )]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGaugeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
            "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"
        )]
    [VisualFormatter(typeof(GaugeFormatter))]
    public sealed class AngularGaugeVisual : Visual, IScalarValueVisual, IGaugeVisual
    {
    }
}
