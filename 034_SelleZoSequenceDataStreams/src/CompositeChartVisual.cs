/*
 * Declares a chart visual made of several items and offers it in the toolbox under the
 * other-charts category with its own display name, description and bitmap. The attributes name a
 * web designer and the runtime and design-time binding types, and the only member is the item
 * collection.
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
    [System.ComponentModel.DisplayName("CmAdvanceTileChart")]
    [System.ComponentModel.Description("CmAdvancedTileChartVisual")]
    [System.ComponentModel.ToolboxItem(true)]
    [System.Drawing.ToolboxBitmap(typeof(CompositeChartVisual), "Toolbox.Bitmaps.CompositeChartVisual.png")]
    [VisualMetadata("Composite", 2, 2)]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.CompositeVisualWebDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    [ComponentController(typeof(CompositeVisualChartBinding), typeof(IVisualBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeCompositeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class CompositeChartVisual : Visual
    {
        /// <summary>
        /// The collection is read-only and comes from the inherited GetOrCreate under the key
        /// "Items", so callers change its contents instead of assigning a new collection.
        /// </summary>
        public CompositeVisualItemCollection Items
        {
            get { return GetOrCreate<CompositeVisualItemCollection>("Items"); }
        }
    }
}
