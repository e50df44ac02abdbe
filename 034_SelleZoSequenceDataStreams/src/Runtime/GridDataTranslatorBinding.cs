namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents a utility class used to export a GridDataTranslatorBinding of a grid in to a format suitable for visualization in all clients.
    /// </summary>
    internal sealed class GridDataTranslatorBinding : ITranslatorBinding, IDataStreamElementBinding, IRawObject
    {
        private VisualDescriptor visualDescriptor;

        /// <summary>
        /// Initializes a new instance of the GridDataTranslatorBinding class.
        /// </summary>
        /// <param name="visualDescriptor">The visual descriptor instance.</param>
        public GridDataTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        /// <summary>
        /// Returns a per-request object whose output does not depend on the request.
        /// </summary>
        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new GridDataTranslatorContent(this.visualDescriptor.Visual, request);
        }

        /// <summary>
        /// Represents a utility class used to serialize the GridDataTranslatorBinding of a grid in to a format suitable for visualization in all clients.
        /// </summary>
        private class GridDataTranslatorContent : IRawObject
        {
            private Visual visual;
            private IRequest request;

            /// <summary>
            /// Initializes a new instance of the GridDataTranslatorContent class.
            /// </summary>
            /// <param name="visual">The visual instance.</param>
            public GridDataTranslatorContent(Visual visual, IRequest request)
            {
                this.visual = visual;
                this.request = request;
            }

            /// <summary>
            /// Serializes the GridDataTranslatorBinding of a grid.
            /// </summary>
            /// <param name="writer">The writer instance.</param>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                // Grid translators carry no options; clients receive an empty options object.
                writer.WritePropertyName("id");
                    writer.WriteValue("gridTranslator");
                writer.WritePropertyName("options");
                    writer.WriteStartObject();
                    writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Serializes the GridDataTranslatorBinding of a grid.
        /// </summary>
        /// <param name="writer">The writer instance.</param>
        void IRawObject.WriteTo(IRawObjectWriter writer)
        {
            // Identical to the nested content's output.
            writer.WritePropertyName("id");
                writer.WriteValue("gridTranslator");
            writer.WritePropertyName("options");
                writer.WriteStartObject();
                writer.WriteEndObject();
        }
    }
}
