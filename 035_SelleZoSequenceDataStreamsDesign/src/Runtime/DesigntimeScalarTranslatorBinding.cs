/*
 * Describes a scalar translator to the design-time client. GetContent pairs the descriptor's
 * visual with the request. WriteTo emits the id "scalarTranslator" and an options object holding
 * the translator's value property plus its drill-down URL and fields.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeScalarTranslatorBinding : IDesigntimeTranslatorBinding
    {
        private VisualDescriptor visualDescriptor;

        public DesigntimeScalarTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new ScalarTranslatorContent(this.visualDescriptor.Visual, request);
        }

        private class ScalarTranslatorContent : VisualDataTranslatorContent, IRawObject
        {
            private Visual visual;
            private IRequest request;

            public ScalarTranslatorContent(Visual visual, IRequest request)
            {
                this.visual = visual;
                this.request = request;
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                // The drill-down URL is built from the request parameters before anything is
                // written, so a failure here leaves the writer untouched.
                var drillDownUrl =
                    GetDrillDownQueryStringParametersUrl(visual.Translator.DrillDownOptions.DrillDownUrl,
                        request.Parameters);

                writer.WritePropertyName("id");
                writer.WriteValue("scalarTranslator");

                writer.WritePropertyName("options");
                writer.WriteStartObject();

                writer.WritePropertyName("valueProperty");
                // The visual's translator must be a ScalarTranslator; any other type throws
                // InvalidCastException after "options" has been opened.
                writer.WriteValue(((ScalarTranslator)visual.Translator).ValueProperty);

                writer.WritePropertyName("drillDownOptions");
                writer.WriteStartObject();

                writer.WritePropertyName("url");
                writer.WriteValue(drillDownUrl);

                writer.WritePropertyName("fields");
                writer.WriteStartArray();
                // Field names are written in the order DrillDownDataFields yields them, and an
                // empty collection gives an empty array.
                foreach (var dataField in visual.Translator.DrillDownOptions.DrillDownDataFields)
                    writer.WriteValue(dataField);
                writer.WriteEndArray();

                // The first end closes drillDownOptions; the second closes options.
                writer.WriteEndObject();

                writer.WriteEndObject();
            }
        }
    }
}
