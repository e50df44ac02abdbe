namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents a utility class used to export a RowToLabelValueDataTranslatorBinding of a row in to a format suitable for visualization in all clients.
    /// </summary>
    internal sealed class RowToLabelValueDataTranslatorBinding : ITranslatorBinding, IDataStreamElementBinding, IRawObject
    {
        private VisualDescriptor visualDescriptor;

        /// <summary>
        /// Initializes a new instance of the RowToLabelValueDataTranslatorBinding class.
        /// </summary>
        /// <param name="visualDescriptor">The visual descriptor instance.</param>
        public RowToLabelValueDataTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        /// <summary>
        /// The request is passed in, but the content written does not read it.
        /// </summary>
        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new RowToLabelValueDataTranslatorContent(this.visualDescriptor.Visual, request);
        }

        /// <summary>
        /// Represents a utility class used to serialize the RowToLabelValueDataTranslatorBinding of a row in to a format suitable for visualization in all clients.
        /// </summary>
        private class RowToLabelValueDataTranslatorContent : IRawObject
        {
            private Visual visual;
            private IRequest request;

            /// <summary>
            /// Initializes a new instance of the RowToLabelValueDataTranslatorContent class.
            /// </summary>
            /// <param name="visual">The visual instance.</param>
            public RowToLabelValueDataTranslatorContent(Visual visual,IRequest request)
            {
                this.visual = visual;
                this.request = request;
            }

            /// <summary>
            /// Serializes the RowToLabelValueDataTranslatorBinding of a row.
            /// </summary>
            /// <param name="writer">The writer instance.</param>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                // Writes the id "scalarTranslator" with empty options, the same id as
                // ScalarTranslatorBinding emits, so clients cannot tell the two apart by id.
                writer.WritePropertyName("id");
                    writer.WriteValue("scalarTranslator");
                writer.WritePropertyName("options");
                    writer.WriteStartObject();
                    writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Serializes the RowToLabelValueDataTranslatorBinding of a row.
        /// </summary>
        /// <param name="writer">The writer instance.</param>
        void IRawObject.WriteTo(IRawObjectWriter writer)
        {
            // The binding itself writes the same output as its content object, so both paths emit
            // the same JSON.
            writer.WritePropertyName("id");
                writer.WriteValue("scalarTranslator");
            writer.WritePropertyName("options");
                writer.WriteStartObject();
                writer.WriteEndObject();
        }
    }
}
