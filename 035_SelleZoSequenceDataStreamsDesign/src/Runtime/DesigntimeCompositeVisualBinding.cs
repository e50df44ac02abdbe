/*
 * Produces the design-time JSON description of a composite chart visual whose tiles are other
 * visuals of the same data stream. GetContent returns a CompositeVisualChartContent, and nothing
 * is written until a writer calls WriteTo. WriteTo emits the header fields, the data view id and a
 * "tiles" array. Each tile is resolved by id through the owning data stream's visual descriptors,
 * and that tile's own binding content is nested inside, so each tile's output depends on its own
 * binding.
 */
using System;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeCompositeVisualBinding : DataBoundVisualBinding, IDesigntimeVisualBinding
    {
        public DesigntimeCompositeVisualBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new CompositeVisualChartContent(VisualDescriptor, request);
        }

        /// <summary>
        /// Holds the descriptor and the request captured at GetContent time so writing can happen
        /// later; the same request is handed to every tile binding.
        /// </summary>
        private class CompositeVisualChartContent : IRawObject
        {
            private VisualDescriptor visualDescriptor;
            private IRequest request;

            public CompositeVisualChartContent(VisualDescriptor visualDescriptor, IRequest request)
            {
                this.visualDescriptor = visualDescriptor;
                this.request = request;
            }

            /// <summary>
            /// Writes properties without opening an object, so it must be written inside an object
            /// the caller has started. The cast to CompositeChartVisual throws if the descriptor
            /// holds another visual type.
            /// </summary>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                var visual = (CompositeChartVisual)visualDescriptor.Visual;
                var metadata = visual.GetMetadata();

                writer.WritePropertyName("name");
                writer.WriteValue(visual.Name);

                writer.WritePropertyName("title");
                writer.WriteValue(visual.Title);

                writer.WritePropertyName("id");
                writer.WriteValue(visual.Id);

                writer.WritePropertyName("type");
                // The client type name from metadata is used when present; without metadata the
                // CLR type name is written, e.g. "CompositeChartVisual".
                writer.WriteValue(metadata?.ClientTypeName ?? visual.GetType().Name);

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                WriteDataView(writer, visual);
                writer.WriteEndObject();

                writer.WritePropertyName("tiles");
                writer.WriteStartArray();
                foreach (var item in visual.Items)
                {
                    WriteItem(writer, item);
                }
                writer.WriteEndArray();
            }

            private void WriteDataView(IRawObjectWriter writer, CompositeChartVisual visual)
            {
                // A data view id passed as a request parameter overrides the visual's own bound
                // data view; with neither, an empty string is written.
                string id = request.GetParameter<string>(DataStreamDesigntimeParameterKeys.DataViewIdParameterName) ??
                    visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty;

                writer.WriteValue(id);
            }

            private void WriteItem(IRawObjectWriter writer, CompositeVisualItem item)
            {
                // An item without a visual reference maps to Guid.Empty; when the lookup yields no
                // descriptor, the tile is left out of the array entirely.
                var visualId = ((DataStreamElementReference)item.VisualReference)?.ToId ?? Guid.Empty;
                VisualDescriptor tileVisualDescriptor = visualDescriptor.DataStreamDescriptor.VisualDescriptors[visualId];

                if (tileVisualDescriptor != null)
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("width");
                    writer.WriteValue(item.Width);

                    writer.WritePropertyName("visual");
                    writer.WriteStartObject();
                    writer.WriteValue(tileVisualDescriptor.VisualBinding.GetContent(request));
                    writer.WriteEndObject();

                    writer.WriteEndObject();
                }
            }
        }
    }
}
