/*
 * Renders a grid visual for the designer as JSON properties: name, title, id, type, the data view
 * id, and a "grid" property holding the formatter binding's content. GetContent captures the
 * visual, the formatter binding and the request. WriteTo runs later, when a writer serializes the
 * content.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeGridVisualBinding : DataBoundVisualBinding, IDesigntimeVisualBinding
    {
        public DesigntimeGridVisualBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new GridContent(VisualDescriptor.Visual, FormatterBinding, request);
        }

        private class GridContent : IRawObject
        {
            private Visual visual;
            private IRequest request;
            private IVisualFormatterBinding formatterBinding;

            public GridContent(Visual visual, IVisualFormatterBinding formatterBinding, IRequest request)
            {
                this.visual = visual;
                this.request = request;
                this.formatterBinding = formatterBinding;
            }

            /// <summary>
            /// Writes properties without opening an object, so the caller must start one first.
            /// </summary>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                var metadata = visual.GetMetadata();

                writer.WritePropertyName("name");
                writer.WriteValue(visual.Name);

                writer.WritePropertyName("title");
                writer.WriteValue(visual.Title);

                writer.WritePropertyName("id");
                writer.WriteValue(visual.Id);

                writer.WritePropertyName("type");
                // Uses the client type name from metadata when present, otherwise the CLR type
                // name.
                writer.WriteValue(metadata?.ClientTypeName ?? visual.GetType().Name);

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                WriteDataView(writer);
                writer.WriteEndObject();

                writer.WritePropertyName("grid");
                // The grid options come entirely from the formatter binding, evaluated for this
                // request.
                writer.WriteValue(formatterBinding.GetContent(request));
            }

            private void WriteDataView(IRawObjectWriter writer)
            {
                // A request parameter overrides the visual's bound data view id; with neither, an
                // empty string is written.
                string id = request.GetParameter<string>(DataStreamDesigntimeParameterKeys.DataViewIdParameterName) ??
                    visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty;

                writer.WriteValue(id);
            }
        }
    }
}
