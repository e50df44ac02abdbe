/*
 * Describes a table-to-label-value translator to the design-time client. GetContent pairs the
 * descriptor's visual with the request. WriteTo emits the id "tableToLabelValueDataTranslator" and
 * an options object holding the label and value property names plus the drill-down URL and field
 * list.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeTableToLabelValueDataTranslatorBinding : IDesigntimeTranslatorBinding
    {
        private VisualDescriptor visualDescriptor;

        public DesigntimeTableToLabelValueDataTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new TableToLabelValueDataTranslatorContent(this.visualDescriptor.Visual, request);
        }

        private class TableToLabelValueDataTranslatorContent : VisualDataTranslatorContent, IRawObject
        {
            private IRequest request;
            private Visual visual;

            public TableToLabelValueDataTranslatorContent(Visual visual, IRequest request)
            {
                this.visual = visual;
                this.request = request;
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                // Built from the request parameters before any output, so a failure here writes
                // nothing.
                var drillDownUrl =
                    GetDrillDownQueryStringParametersUrl(visual.Translator.DrillDownOptions.DrillDownUrl, request.Parameters);

                writer.WritePropertyName("id");
                writer.WriteValue("tableToLabelValueDataTranslator");

                writer.WritePropertyName("options");
                writer.WriteStartObject();

                writer.WritePropertyName("labelProperty");
                // Both casts require the visual's translator to be a
                // TableToLabelValueDataTranslator. Otherwise InvalidCastException is thrown after
                // "options" has already been opened.
                writer.WriteValue(((TableToLabelValueDataTranslator)visual.Translator).LabelProperty);

                writer.WritePropertyName("valueProperty");
                writer.WriteValue(((TableToLabelValueDataTranslator)visual.Translator).ValueProperty);

                writer.WritePropertyName("drillDownOptions");
                writer.WriteStartObject();

                writer.WritePropertyName("url");
                writer.WriteValue(drillDownUrl);

                writer.WritePropertyName("fields");
                writer.WriteStartArray();
                // Fields keep the order of DrillDownDataFields; an empty collection gives [].
                foreach (var dataField in visual.Translator.DrillDownOptions.DrillDownDataFields)
                    writer.WriteValue(dataField);
                writer.WriteEndArray();

                // Closes drillDownOptions; the next end closes options.
                writer.WriteEndObject();

                writer.WriteEndObject();
            }
        }
    }
}
