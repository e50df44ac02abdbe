namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents a utility class used to export a TableToLabelValueDataTranslatorBinding of a table in to a format suitable for visualization in all clients.
    /// </summary>
    internal sealed class TableToLabelValueDataTranslatorBinding : ITranslatorBinding, IDataStreamElementBinding
    {
        private VisualDescriptor visualDescriptor;

        /// <summary>
        /// Initializes a new instance of the TableToLabelValueDataTranslatorBinding class.
        /// </summary>
        /// <param name="visualDescriptor">The visual descriptor instance.</param>
        public TableToLabelValueDataTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        /// <summary>
        /// A new content object is created for each request so drill-down URLs reflect that
        /// request.
        /// </summary>
        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new TableToLabelValueDataTranslatorContent(this.visualDescriptor.Visual, request);
        }

        /// <summary>
        /// Represents a utility class used to serialize the TableToLabelValueDataTranslatorBinding of a table in to a format suitable for visualization in all clients.
        /// </summary>
        private class TableToLabelValueDataTranslatorContent : VisualDataTranslatorContent, IRawObject
        {
            private Visual visual;
            private IRequest request;
            /// <summary>
            /// Initializes a new instance of the TableToLabelValueDataTranslatorContent class.
            /// </summary>
            /// <param name="visual">The visual instance.</param>
            public TableToLabelValueDataTranslatorContent(Visual visual,IRequest request)
            {
                this.visual = visual;
                this.request = request;
            }

            /// <summary>
            /// Serializes the TableToLabelValueDataTranslatorBinding of a table.
            /// </summary>
            /// <param name="writer">The writer instance.</param>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                string url = this.GetDrillDownQueryStringParametersUrl(this.visual.Translator.DrillDownOptions.DrillDownUrl,this.request.Parameters);

                writer.WritePropertyName("id");
                    writer.WriteValue("tableToLabelValueDataTranslator");
                writer.WritePropertyName("options");
                    writer.WriteStartObject();
                    writer.WritePropertyName("labelProperty");
                        // Both properties cast the translator to TableToLabelValueDataTranslator,
                        // which throws if the translator is of another type.
                        writer.WriteValue(((TableToLabelValueDataTranslator)this.visual.Translator).LabelProperty);
                    writer.WritePropertyName("valueProperty");
                        writer.WriteValue(((TableToLabelValueDataTranslator)this.visual.Translator).ValueProperty);
                    writer.WritePropertyName("drillDownOptions");
                        writer.WriteStartObject();
                            writer.WritePropertyName("url");
                                writer.WriteValue(url);
                            writer.WritePropertyName("fields");
                                writer.WriteStartArray();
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
