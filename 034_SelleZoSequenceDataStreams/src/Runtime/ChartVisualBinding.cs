/*
 * Builds the serialized form of a chart visual. GetContent captures the visual, the translator and
 * formatter bindings from the base class, and the request in a ChartVisualContent, and nothing is
 * written until WriteTo runs. WriteTo emits name, title, description, id and type, then three
 * nested objects: dataView with the data view id, dataTranslator with the translator output, and
 * chart whose dataSource is the formatter output. It writes properties only and opens no enclosing
 * object, so the caller must already have started one.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal class ChartVisualBinding : DataBoundVisualBinding, IVisualBinding, IDataStreamElementBinding
    {
        public ChartVisualBinding(VisualDescriptor descriptor)
            : base(descriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            // Reading TranslatorBinding and FormatterBinding here creates them on the first
            // request, and later requests reuse the same instances.
            return new ChartVisualContent(this.VisualDescriptor.Visual, this.TranslatorBinding, this.FormatterBinding, request);
        }

        private class ChartVisualContent : IRawObject
        {
            Visual visual;
            ITranslatorBinding translatorBinding;
            IRequest request;
            IVisualFormatterBinding formatterBinding;

            public ChartVisualContent(
                Visual visual,
                ITranslatorBinding translatorBinding,
                IVisualFormatterBinding formatterBinding,
                IRequest request)
            {
                this.visual = visual;
                this.translatorBinding = translatorBinding;
                this.request = request;
                this.formatterBinding = formatterBinding;
            }

            private void WriteTranslatorBinding(IRawObjectWriter writer)
            {
                // With no translator binding, dataTranslator is still written, as an empty object.
                if (this.translatorBinding != null)
                {
                    writer.WriteValue(this.translatorBinding.GetContent(this.request));
                }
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
                // Falls back to the CLR type name when the visual has no metadata or the metadata
                // gives no client type name.
                writer.WriteValue(metadata?.ClientTypeName ?? visual.GetType().Name);
                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                // A missing reference or data view gives an empty string, so the dataView object
                // always carries an id key.
                writer.WriteValue(visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty);
                writer.WriteEndObject();
                writer.WritePropertyName("dataTranslator");
                writer.WriteStartObject();
                this.WriteTranslatorBinding(writer);
                writer.WriteEndObject();
                writer.WritePropertyName("chart");
                writer.WriteStartObject();
                writer.WritePropertyName("dataSource");
                // The formatter output sits inside its own object under chart.dataSource.
                writer.WriteValue(this.formatterBinding.GetContent(this.request));
                writer.WriteEndObject();
            }
        }

    }
}
