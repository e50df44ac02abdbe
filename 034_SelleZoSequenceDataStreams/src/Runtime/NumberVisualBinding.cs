/*
 * Writes a big-number visual. It emits the shared header properties and a dataView object with its
 * id. Next comes a dataTranslator object that holds the translator output when a translator
 * binding exists, and finally the formatter output under "bigNumber". Both bindings are captured
 * when GetContent runs, and nothing is written until WriteTo is called. The caller must have
 * opened the enclosing object.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    sealed class NumberVisualBinding : DataBoundVisualBinding, IVisualBinding, IDataStreamElementBinding
    {
        public NumberVisualBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            // Reading both properties here creates the translator and formatter bindings on the
            // first request.
            return new NumberVisualContent(this.VisualDescriptor.Visual, this.TranslatorBinding, this.FormatterBinding, request);
        }

        private class NumberVisualContent : IRawObject
        {
            Visual visual;
            ITranslatorBinding translatorBinding;
            IRequest request;
            IVisualFormatterBinding formatterBinding;

            public NumberVisualContent(
                Visual visual,
                ITranslatorBinding translatorBinding,
                IVisualFormatterBinding formatterBinding,
                IRequest request)
            {
                this.visual = visual;
                this.translatorBinding = translatorBinding;
                this.request = request;
                this.formatterBinding = formatterBinding;
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                var metadata = visual.GetMetadata();
                writer.WritePropertyName("name");
                writer.WriteValue(visual.Name);
                writer.WritePropertyName("title");
                writer.WriteValue(visual.Title);
                writer.WritePropertyName("description");
                writer.WriteValue(visual.Description);
                writer.WritePropertyName("id");
                writer.WriteValue(visual.Id);
                writer.WritePropertyName("type");
                writer.WriteValue(metadata?.ClientTypeName ?? visual.GetType().Name);

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                // An unresolved data view yields an empty string id.
                writer.WriteValue(visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty);
                writer.WriteEndObject();
                writer.WritePropertyName("dataTranslator");
                writer.WriteStartObject();
                // Without a translator binding, dataTranslator is written as an empty object
                // rather than left out.
                if (this.translatorBinding != null)
                {
                    writer.WriteValue(this.translatorBinding.GetContent(this.request));
                }
                writer.WriteEndObject();
                writer.WritePropertyName("bigNumber");
                // The formatter output is the direct value of "bigNumber", with no wrapper object.
                writer.WriteValue(this.formatterBinding.GetContent(this.request));
            }
        }
    }
}
