/*
 * Describes a big-number visual to the design-time client as one JSON object. GetContent hands the
 * visual, its translator binding, its formatter binding and the request to NumberContent.
 * NumberContent's WriteTo emits name, title, id and type, then a dataView object, then the
 * translator under "dataTranslator" and the formatter content under "bigNumber". Request
 * parameters can replace both the data view id and the translator.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeNumberVisualBinding : DataBoundVisualBinding, IDesigntimeVisualBinding
    {
        public DesigntimeNumberVisualBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        { }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new NumberContent(this.VisualDescriptor.Visual, this.TranslatorBinding, this.FormatterBinding, request);
        }

        private class NumberContent : IRawObject
        {
            private Visual visual;
            private IRequest request;
            private ITranslatorBinding translatorBinding;
            private IVisualFormatterBinding formatterBinding;

            public NumberContent(Visual visual, ITranslatorBinding translatorBinding, IVisualFormatterBinding formatterBinding, IRequest request)
            {
                this.visual = visual;
                this.translatorBinding = translatorBinding;
                this.request = request;
                this.formatterBinding = formatterBinding;
            }

            private void WriteDataView(IRawObjectWriter writer)
            {
                // Precedence runs from a data view id passed in the request, to the id of the
                // visual's referenced data view, to an empty string. For example, with no
                // parameter and no data view reference, the client receives "".
                var dataViewId = this.request.GetParameter<string>(DataStreamDesigntimeParameterKeys.DataViewIdParameterName) ?? this.visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty;
                writer.WriteValue(dataViewId);
            }

            private void WriteTranslatorBinding(IRawObjectWriter writer)
            {
                writer.WritePropertyName("dataTranslator");
                // A translator passed in the request is written verbatim as raw JSON, so it must
                // already be valid JSON. Otherwise the bound translator's content is written
                // between an object start and end, and the object stays empty when no translator
                // is bound.
                var staticTranslator = this.request.GetParameter<string>(DataStreamDesigntimeParameterKeys.TranslatorParameterName);
                if (!string.IsNullOrEmpty(staticTranslator))
                {
                    writer.WriteRawValue(staticTranslator);
                }
                else
                {
                    writer.WriteStartObject();

                    if (translatorBinding != null)
                        writer.WriteValue(translatorBinding.GetContent(request));

                    writer.WriteEndObject();
                }
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                var metadata = this.visual.GetMetadata();

                writer.WritePropertyName("name");
                writer.WriteValue(this.visual.Name);

                writer.WritePropertyName("title");
                writer.WriteValue(this.visual.Title);

                writer.WritePropertyName("id");
                writer.WriteValue(this.visual.Id);

                writer.WritePropertyName("type");
                // Falls back to the CLR type name when the visual has no metadata or no client
                // type name.
                writer.WriteValue(metadata?.ClientTypeName ?? this.visual.GetType().Name);

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();

                writer.WritePropertyName("id");
                // Only the id is written inside the dataView object, which is opened and closed
                // around this call.
                WriteDataView(writer);

                writer.WriteEndObject();

                WriteTranslatorBinding(writer);

                writer.WritePropertyName("bigNumber");
                writer.WriteValue(formatterBinding.GetContent(request));
            }
        }
    }
}
