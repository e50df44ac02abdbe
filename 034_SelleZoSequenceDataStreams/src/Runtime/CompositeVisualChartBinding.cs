/*
 * Writes a composite chart visual. First come the same header properties the other visual bindings
 * write (name, title, description, id, type, dataView.id). Then comes a "tiles" array with one
 * entry for each item whose referenced visual resolves in the data stream's visual descriptors.
 * Each tile holds the item width and, under "visual", the referenced visual binding's own content
 * for the same request. The output therefore nests the content of other visual bindings. Neither
 * the translator nor the formatter binding of the base class is read.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;
using System;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    sealed class CompositeVisualChartBinding : DataBoundVisualBinding, IVisualBinding, IDataStreamElementBinding
    {
        public CompositeVisualChartBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new CompositeVisualChartContent(this.VisualDescriptor, request);
        }

        private class CompositeVisualChartContent : IRawObject
        {
            VisualDescriptor visualDescriptor;
            IRequest request;

            public CompositeVisualChartContent(
                VisualDescriptor visualDescriptor,
                IRequest request)
            {
                this.visualDescriptor = visualDescriptor;
                this.request = request;
            }

            private void WriteDataView(IRawObjectWriter writer, CompositeChartVisual visual)
            {
                var value = visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty;
                writer.WriteValue(value);
            }

            private void WriteItem(IRawObjectWriter writer, CompositeVisualItem item)
            {
                // An item with no visual reference is looked up under Guid.Empty rather than being
                // skipped up front.
                var visualId = item.VisualReference?.ToId ?? Guid.Empty;

                var nestedVisual = this.visualDescriptor.DataStreamDescriptor.VisualDescriptors[visualId];

                // Items whose visual does not resolve are left out, so the tiles array can be
                // shorter than Items.
                if (nestedVisual != null)
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("width");
                    writer.WriteValue(item.Width);
                    writer.WritePropertyName("visual");
                    // The nested visual content writes properties only, so this pair supplies the
                    // object they go into.
                    writer.WriteStartObject();
                    writer.WriteValue(nestedVisual.VisualBinding.GetContent(request));
                    writer.WriteEndObject();
                    writer.WriteEndObject();
                }
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                // Throws InvalidCastException if the descriptor's visual is not a
                // CompositeChartVisual.
                CompositeChartVisual CompositeChartVisual = (CompositeChartVisual)this.visualDescriptor.Visual;
                var metadata = CompositeChartVisual.GetMetadata();

                writer.WritePropertyName("name");
                writer.WriteValue(CompositeChartVisual.Name);
                writer.WritePropertyName("title");
                writer.WriteValue(CompositeChartVisual.Title);
                writer.WritePropertyName("description");
                writer.WriteValue(CompositeChartVisual.Description);
                writer.WritePropertyName("id");
                writer.WriteValue(CompositeChartVisual.Id);
                writer.WritePropertyName("type");
                writer.WriteValue(metadata?.ClientTypeName ?? CompositeChartVisual.GetType().Name);
                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                this.WriteDataView(writer, CompositeChartVisual);
                writer.WriteEndObject();
                writer.WritePropertyName("tiles");
                // Tiles follow the order of Items. An empty Items collection still gives an empty
                // array.
                writer.WriteStartArray();
                foreach (var item in CompositeChartVisual.Items)
                {
                    this.WriteItem(writer, item);
                }
                writer.WriteEndArray();
            }
        }
    }
}
