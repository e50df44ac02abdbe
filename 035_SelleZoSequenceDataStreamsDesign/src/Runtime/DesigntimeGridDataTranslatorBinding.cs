/*
 * Supplies a fixed grid data translator description to the designer: an object fragment with id
 * "gridTranslator" and an empty options object, identical for every request.
 */
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeGridDataTranslatorBinding : IDesigntimeTranslatorBinding
    {
        private VisualDescriptor visualDescriptor;

        public DesigntimeGridDataTranslatorBinding(VisualDescriptor visualDescriptor)
        {
            this.visualDescriptor = visualDescriptor;
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return new GridDataTranslatorContent(request);
        }

        private class GridDataTranslatorContent : IRawObject
        {
            private IRequest request;

            public GridDataTranslatorContent(IRequest request)
            {
                this.request = request;
            }

            /// <summary>
            /// Writes properties only, so it must go inside an object the caller opened; the result
            /// is "id":"gridTranslator","options":{}.
            /// </summary>
            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                writer.WritePropertyName("id");
                writer.WriteValue("gridTranslator");

                writer.WritePropertyName("options");
                writer.WriteStartObject();
                writer.WriteEndObject();
            }
        }
    }
}
