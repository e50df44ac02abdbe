/*
 * Turns a gauge visual into a raw object. The writer serializes it as the visual's name, title,
 * description, id and client type, followed by nested objects for its data view id, its translator
 * output and the formatted chart data source. GetContent only captures the visual, the translator
 * and formatter bindings and the request. Nothing is evaluated until WriteTo runs, and WriteTo
 * then calls each binding with that same request.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;
using System.Runtime.CompilerServices;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class GaugeVisualBinding : DataBoundVisualBinding, IDataStreamElementBinding
    {
        public GaugeVisualBinding(VisualDescriptor descriptor)
            : base(descriptor)
        {

        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new GaugeVisualContent(VisualDescriptor.Visual, this.TranslatorBinding, this.FormatterBinding, request);
        }

        private class GaugeVisualContent : IRawObject
        {
            private Visual visual;
            private ITranslatorBinding translatorBinding;
            private IRequest request;
            private IVisualFormatterBinding formatterBinding;

            public GaugeVisualContent(Visual visual, ITranslatorBinding translatorBinding, IVisualFormatterBinding formatterBinding, IRequest request)
            {
                this.visual = visual;
                this.translatorBinding = translatorBinding;
                this.request = request;
                this.formatterBinding = formatterBinding;
            }

            private void WriteTranslatorBinding(IRawObjectWriter writer)
            {
                // With no translator binding, the dataTranslator object is still written, but
                // empty, rather than being left out.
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
                // Uses the client type name from the metadata when there is one, and falls back to
                // the visual's runtime class name when the metadata or its name is null.
                writer.WriteValue(metadata?.ClientTypeName ?? (visual.GetType().Name));

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                // An unset data view reference or data view gives an empty id string rather than
                // null.
                writer.WriteValue(visual.DataViewReference?.DataView?.Id.ToString() ?? "");
                writer.WriteEndObject();


                writer.WritePropertyName("dataTranslator");
                writer.WriteStartObject();
                WriteTranslatorBinding(writer);
                writer.WriteEndObject();

                writer.WritePropertyName("chart");
                writer.WriteStartObject();
                writer.WritePropertyName("dataSource");
                // Unlike the translator, the formatter binding is used without a null check, so it
                // must be set for this visual.
                writer.WriteValue(this.formatterBinding.GetContent(this.request));
                writer.WriteEndObject();
            }
        }
    }
}
