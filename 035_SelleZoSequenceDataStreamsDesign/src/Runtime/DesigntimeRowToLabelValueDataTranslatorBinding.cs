/*
 * Supplies the design-time translator description for row-to-label-value visuals. Its content
 * writes the fixed id "scalarTranslator" and an empty options object; neither the stored
 * descriptor nor the request shapes the output.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeRowToLabelValueDataTranslatorBinding : IDesigntimeTranslatorBinding
    {
        private VisualDescriptor visualDescriptor;

        public DesigntimeRowToLabelValueDataTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new RowToLabelValueDataTranslatorContent(request);
        }

        private class RowToLabelValueDataTranslatorContent : IRawObject

        {
            private IRequest request;

            public RowToLabelValueDataTranslatorContent(IRequest request)
            {
                this.request = request;
            }

            /// <summary>
            /// Writes no value property or drill-down options. The request held by this object is
            /// not read.
            /// </summary>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                writer.WritePropertyName("id");
                writer.WriteValue("scalarTranslator");

                writer.WritePropertyName("options");
                writer.WriteStartObject();

                writer.WriteEndObject();
            }
        }
    }

}
