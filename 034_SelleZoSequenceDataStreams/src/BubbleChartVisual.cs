/*
 * Declares the bubble chart as an empty sealed Visual.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// ToolboxItem(false) keeps it out of the toolbox, and it declares no translator or toolbox
    /// bitmap.
    /// </summary>
    [Serializable]
    [DataContract]
    [RsCategory("CmOtherCharts")]
    [DisplayName("CmBubbleChart")]
    [Description("CmBubbleChartVisual")]
    [ToolboxItem(false)] 
    [VisualMetadata("Bubble", 2, 2)]
    [VisualFormatter(typeof(LineColumnBarFormatter))]
    public sealed class BubbleChartVisual : Visual
    {
    }
}
