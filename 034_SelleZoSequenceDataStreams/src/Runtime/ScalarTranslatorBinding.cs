namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents a utility class used to export the translator of a single value in to a format suitable for visualization in all clients.
    /// </summary>
    internal sealed class ScalarTranslatorBinding : ITranslatorBinding, IDataStreamElementBinding
    {
        private VisualDescriptor visualDescriptor;

        /// <summary>
        /// Initializes a new instance of the ScalarTranslatorBinding class.
        /// </summary>
        /// <param name="visualDescriptor"></param>
        public ScalarTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        /// <summary>
        /// A new content object is made per request, so the request's parameters fill the
        /// drill-down URL.
        /// </summary>
        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new ScalarTranslatorContent(this.visualDescriptor.Visual, request);
        }

        /// <summary>
        /// Represents a utility class used to serialize the translator of a single value in to a format suitable for visualization in all clients.
        /// </summary>
        private class ScalarTranslatorContent : VisualDataTranslatorContent, IRawObject
        {
            private Visual visual;
            private IRequest request;
            /// <summary>
            /// Initializes a new instance of the ScalarTranslatorContent class.
            /// </summary>
            /// <param name="visual"></param>
            public ScalarTranslatorContent(Visual visual, IRequest request)
            {
                this.visual = visual;
                this.request = request;
            }

            /// <summary>
            /// Serializes the scalar translator.
            /// </summary>
            /// <param name="writer">The writer instance.</param>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                // Reads Translator and DrillDownOptions without null checks; both must be set for
                // this visual.
                string url = this.GetDrillDownQueryStringParametersUrl(this.visual.Translator.DrillDownOptions.DrillDownUrl,this.request.Parameters);

                // Writes bare properties; TileContent provides the enclosing object.
                writer.WritePropertyName("id");
                    writer.WriteValue("scalarTranslator");
                writer.WritePropertyName("options");
                    writer.WriteStartObject();
                        writer.WritePropertyName("valueProperty");
                            // The cast requires the visual's translator to be a ScalarTranslator.
                            writer.WriteValue(((ScalarTranslator)this.visual.Translator).ValueProperty);
                        writer.WritePropertyName("drillDownOptions");
                            writer.WriteStartObject();
                                writer.WritePropertyName("url");
                                    writer.WriteValue(url);
                                writer.WritePropertyName("fields");
                                    writer.WriteStartArray();
                                        // Fields are written in their stored order. An empty list
                                        // gives "fields": [].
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
