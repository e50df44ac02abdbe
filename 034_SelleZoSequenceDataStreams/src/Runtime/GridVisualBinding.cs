/*
 * Writes a grid visual. It emits the same header properties as the other visual bindings, then a
 * dataView object with its id, then the formatter output as the value of "grid". Only the
 * formatter binding is passed along, so this path never creates the translator binding and writes
 * no dataTranslator property. As with the chart and number visuals, properties go into an object
 * the caller has opened.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    sealed class GridVisualBinding : DataBoundVisualBinding, IVisualBinding, IDataStreamElementBinding
    {
        public GridVisualBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            // Reading FormatterBinding here creates it through the factory on the first request.
            return new GridVisualContent(this.VisualDescriptor.Visual, this.FormatterBinding, request);
        }

        private class GridVisualContent : IRawObject
        {
            Visual visual;
            IRequest request;
            IVisualFormatterBinding formatterBinding;

            public GridVisualContent(
                Visual visual,
                IVisualFormatterBinding formatterBinding,
                IRequest request)
            {
                this.visual = visual;
                this.request = request;
                this.formatterBinding = formatterBinding;
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                var metadata = visual.GetMetadata();

                writer.WritePropertyName("name");
                writer.WriteValue(visual.Name);
                writer.WritePropertyName("title");
                writer.WriteValue(visual.Title);
                writer.WritePropertyName("description");
                writer.WriteValue(visual.Description);
                writer.WritePropertyName("id");
                writer.WriteValue(visual.Id);
                writer.WritePropertyName("type");
                // Uses the CLR type name when there is no metadata or client type name.
                writer.WriteValue(metadata?.ClientTypeName ?? visual.GetType().Name);

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                // An unresolved data view gives an empty id string rather than omitting the key.
                writer.WriteValue(visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty);
                writer.WriteEndObject();
                writer.WritePropertyName("grid");
                // The formatter output is the direct value of "grid", without the extra wrapper
                // object the chart visual uses.
                writer.WriteValue(this.formatterBinding.GetContent(this.request));
            }
        }
    }
}
