/*
 * Describes a table-to-multi-series translator to the design-time client. GetContent pairs the
 * descriptor's visual with the request. WriteTo first builds the drill-down URL from the request
 * parameters, then writes the id "tableToMultiSeriesTranslator". It follows with an options object
 * containing a categories array, a dataset array and drillDownOptions, in that order.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeTableToMultiSeriesTranslatorBinding : IDesigntimeTranslatorBinding
    {
        private VisualDescriptor visualDescriptor;

        public DesigntimeTableToMultiSeriesTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new TableToMultiSeriesTranslatorContent(this.visualDescriptor.Visual, request);
        }

        private class TableToMultiSeriesTranslatorContent : VisualDataTranslatorContent, IRawObject
        {
            private Visual visual;
            private IRequest request;

            public TableToMultiSeriesTranslatorContent(Visual visual, IRequest request)
            {
                this.visual = visual;
                this.request = request;
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                var drillDownUrl =
                    GetDrillDownQueryStringParametersUrl(visual.Translator.DrillDownOptions.DrillDownUrl, request.Parameters);

                writer.WritePropertyName("id");
                writer.WriteValue("tableToMultiSeriesTranslator");

                writer.WritePropertyName("options");
                writer.WriteStartObject();

                writer.WritePropertyName("categories");
                writer.WriteStartArray();
                // Each category becomes an object holding only its categoryProperty, so two
                // categories give two one-key objects. The translator must be a
                // TableToMultiSeriesTranslator, or the cast throws InvalidCastException with
                // options already open.
                foreach (var category in ((TableToMultiSeriesTranslator)visual.Translator).Categories)
                {
                    writer.WriteStartObject();

                    writer.WritePropertyName("categoryProperty");
                    writer.WriteValue(category.CategoryProperty);

                    writer.WriteEndObject();
                }
                writer.WriteEndArray();

                writer.WritePropertyName("dataset");
                writer.WriteStartArray();
                // Writes one object per dataset with seriesName, valueProperty and renderAs, in
                // the order Datasets yields them. An empty collection writes [].
                foreach (var dataset in ((TableToMultiSeriesTranslator)visual.Translator).Datasets)
                {
                    writer.WriteStartObject();

                    writer.WritePropertyName("seriesName");
                    writer.WriteValue(dataset.SeriesName);

                    writer.WritePropertyName("valueProperty");
                    writer.WriteValue(dataset.ValueProperty);

                    writer.WritePropertyName("renderAs");
                    writer.WriteValue(dataset.RenderAs);

                    writer.WriteEndObject();
                }
                writer.WriteEndArray();

                writer.WritePropertyName("drillDownOptions");
                writer.WriteStartObject();

                writer.WritePropertyName("url");
                writer.WriteValue(drillDownUrl);

                writer.WritePropertyName("fields");
                writer.WriteStartArray();
                // Drill-down field names are written in collection order.
                foreach (var dataField in visual.Translator.DrillDownOptions.DrillDownDataFields)
                    writer.WriteValue(dataField);
                writer.WriteEndArray();

                // Closes drillDownOptions; the final end closes options.
                writer.WriteEndObject();

                writer.WriteEndObject();
            }
        }
    }
}
