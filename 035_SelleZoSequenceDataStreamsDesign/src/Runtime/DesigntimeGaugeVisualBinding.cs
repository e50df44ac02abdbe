/*
 * Renders a gauge visual for the designer as JSON properties: header fields, the data view id, a
 * data translator, and a chart whose data source is the formatter binding's content. GetContent
 * captures the visual, the translator and formatter bindings from the base class, and the request.
 * The writing happens later in WriteTo.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal class DesigntimeGaugeVisualBinding : DataBoundVisualBinding, IDataStreamElementBinding
    {
        public DesigntimeGaugeVisualBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new GaugeVisualContent(VisualDescriptor.Visual, TranslatorBinding, FormatterBinding, request);
        }

        private class GaugeVisualContent : IRawObject
        {
            private Visual visual;
            private ITranslatorBinding translatorBinding;
            private IRequest request;
            private IVisualFormatterBinding format;

            public GaugeVisualContent(Visual visual, ITranslatorBinding translatorBinding, IVisualFormatterBinding formatBinding, IRequest request)
            {
                this.visual = visual;
                this.translatorBinding = translatorBinding;
                this.request = request;
                this.format = formatBinding;
            }

            /// <summary>
            /// Writes properties only, so the caller must have an object open. Output order is
            /// name, title, id, type, dataView, dataTranslator, chart.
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
                writer.WriteValue(metadata?.ClientTypeName ?? visual.GetType().Name);

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                WriteDataView(writer);
                writer.WriteEndObject();

                WriteTranslatorBinding(writer);

                writer.WritePropertyName("chart");
                writer.WriteStartObject();
                writer.WritePropertyName("dataSource");
                // The chart object holds a single dataSource property, taken from the formatter
                // binding's content for this request.
                writer.WriteValue(this.format.GetContent(this.request));
                writer.WriteEndObject();
            }

            private void WriteDataView(IRawObjectWriter writer)
            {
                // A data view id passed as a request parameter overrides the visual's bound data
                // view; without either, an empty string is written.
                string id = request.GetParameter<string>(DataStreamDesigntimeParameterKeys.DataViewIdParameterName) ??
                    visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty;

                writer.WriteValue(id);
            }

            private void WriteTranslatorBinding(IRawObjectWriter writer)
            {
                writer.WritePropertyName("dataTranslator");

                // A non-empty translator parameter is written as raw, unescaped text in place of
                // the translator object, so it must already be valid JSON.
                var resellerParameter = request.GetParameter<string>(DataStreamDesigntimeParameterKeys.TranslatorParameterName);
                if (!string.IsNullOrEmpty(resellerParameter))
                {
                    writer.WriteRawValue(resellerParameter);
                }
                else
                {
                    writer.WriteStartObject();

                    // Without a translator binding, an empty object {} is written.
                    if (translatorBinding != null)
                    {
                        writer.WriteValue(translatorBinding.GetContent(request));
                    }

                    writer.WriteEndObject();
                }
            }
        }
    }
}
