/*
 * Declares the number visual as an empty sealed Visual marked IScalarValueVisual and configured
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
    /// It names NumberVisualBinding as its runtime binding controller and gives a design-time
    /// binding as assembly-qualified type-name strings. It declares no translator. NumberFormatter
    /// is the default formatter that Visual.Init instantiates, using the first
    /// VisualFormatterAttribute found, when Formatter is null.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmOtherCharts")]
    [DisplayName("CmNumberChart")]
    [Description("CmNumberChartVisual")]
    [ToolboxItem(true)] 
    [ToolboxBitmap(typeof(NumberChartVisual), "Toolbox.Bitmaps.NumberChartVisual.png")]
    [VisualMetadata("BigNumber",2,2)]
    [VisualFormatter(typeof(NumberFormatter))]
    [ComponentController(
            typeof(NumberVisualBinding), typeof(IVisualBinding)
        )]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeNumberVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
            "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"
        )]
    public sealed class NumberChartVisual : Visual, IScalarValueVisual
    {
    }
}
