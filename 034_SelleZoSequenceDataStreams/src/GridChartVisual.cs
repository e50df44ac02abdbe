/*
 * Declares a grid chart visual for the toolbox under the other-charts category and marks it with
 * IGridChart. The class has no members. Its attributes pick GridDataTranslator for the data,
 * GridFormatter for the display options, and the runtime and design-time binding types.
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
    [RsCategory("CmOtherCharts")]
    [System.ComponentModel.DisplayName("CmGridChart")]
    [System.ComponentModel.Description("CmGridChartVisual")]
    [System.ComponentModel.ToolboxItem(true)]
    [System.Drawing.ToolboxBitmap(typeof(GridChartVisual), "Toolbox.Bitmaps.GridChartVisual.png")]
    [VisualMetadata("Grid", 2, 2)]
    [ComponentController(typeof(GridVisualBinding), typeof(IVisualBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGridVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [VisualTranslator(typeof(GridDataTranslator))]
    [VisualFormatter(typeof(GridFormatter))]
    public sealed class GridChartVisual : Visual, IGridChart
    {
    }
}
