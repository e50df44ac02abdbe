namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents a utility class used to export a TableToMultiSeriesTranslator of a table in to a format suitable for visualization in all clients.
    /// </summary>
    internal sealed class TableToMultiSeriesTranslatorBinding : ITranslatorBinding, IDataStreamElementBinding
    {
        private VisualDescriptor visualDescriptor;

        /// <summary>
        /// Initializes a new instance of the TableToMultiSeriesTranslatorBinding class.
        /// </summary>
        /// <param name="visualDescriptor">The visual descriptor instance.</param>
        public TableToMultiSeriesTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        /// <summary>
        /// Content is created per request so that drill-down placeholders use that request's
        /// parameters.
        /// </summary>
        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new TableToMultiSeriesTranslatorContent(this.visualDescriptor.Visual, request);
        }

        /// <summary>
        /// Represents a utility class used to serialize the TableToMultiSeriesTranslator of a table in to a format suitable for visualization in all clients.
        /// </summary>
        private class TableToMultiSeriesTranslatorContent : VisualDataTranslatorContent, IRawObject
        {
            private Visual visual;
            private IRequest request;
            /// <summary>
            /// Initializes a new instance of the TableToMultiSeriesTranslatorContent class.
            /// </summary>
            /// <param name="visual">The visual instance.</param>
            public TableToMultiSeriesTranslatorContent(Visual visual, IRequest request)
            {
                this.visual = visual;
                this.request = request;
            }

            /// <summary>
            /// Serializes the TableToMultiSeriesTranslator of a table.
            /// </summary>
            /// <param name="writer">The writer instance.</param>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                // The URL is computed before any output is written, so a failure here leaves the
                // writer untouched.
                string url = this.GetDrillDownQueryStringParametersUrl(this.visual.Translator.DrillDownOptions.DrillDownUrl, this.request.Parameters);

                // Only properties are written here; the caller wraps them in the "visual" object.
                writer.WritePropertyName("id");
                    writer.WriteValue("tableToMultiSeriesTranslator");
                writer.WritePropertyName("options");
                    writer.WriteStartObject();
                        writer.WritePropertyName("categories");
                            writer.WriteStartArray();
                                // The translator must be a TableToMultiSeriesTranslator or the
                                // cast throws. Categories are emitted in order as objects holding
                                // only categoryProperty.
                                foreach (var category in ((TableToMultiSeriesTranslator)this.visual.Translator).Categories)
                                {
                                    writer.WriteStartObject();
                                        writer.WritePropertyName("categoryProperty");
                                            writer.WriteValue(category.CategoryProperty);
                                    writer.WriteEndObject();
                                }
                            writer.WriteEndArray();
                        // The JSON key is "dataset" while the source collection is Datasets;
                        // clients read the key "dataset".
                        writer.WritePropertyName("dataset");
                            writer.WriteStartArray();
                                foreach (var dataset in ((TableToMultiSeriesTranslator)this.visual.Translator).Datasets)
                                {
                                    writer.WriteStartObject();
                                    writer.WritePropertyName("seriesName");
                                        writer.WriteValue(dataset.SeriesName);
                                    writer.WritePropertyName("valueProperty");
                                        writer.WriteValue(dataset.ValueProperty);
                                    writer.WritePropertyName("renderAs");
                                        // RenderAs is written as the writer serializes that value
                                        // type.
                                        writer.WriteValue(dataset.RenderAs);
                                    writer.WriteEndObject();
                                }
                            writer.WriteEndArray();
                        writer.WritePropertyName("drillDownOptions");
                            writer.WriteStartObject();
                                writer.WritePropertyName("url");
                                    writer.WriteValue(url);
                                writer.WritePropertyName("fields");
                                    writer.WriteStartArray();
                                        // Drill-down fields are copied as they are, in order.
                                        foreach (var field in this.visual.Translator.DrillDownOptions.DrillDownDataFields)
                                        {
                                            writer.WriteValue(field);
                                        }
                                    writer.WriteEndArray();
                            writer.WriteEndObject();
                    writer.WriteEndObject();
            }
        }
    }
}
