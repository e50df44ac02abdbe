/*
 * Turns a chart visual into raw-object content for a request, choosing between two writers.
 * GetContent checks the request type: a VisualDesignerDashboardRequest gets
 * VisualDesignerVisualContent, and any other request gets ChartVisualContent. Both writers capture
 * the visual, the translator binding, the formatter binding and the request when they are created.
 * When WriteTo runs, both emit the same sequence of properties: name, title, id, type, dataView,
 * dataTranslator and chart. The designer variant differs only in letting request parameters
 * override the data view id and the translator output.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Design.Contracts;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeChartVisualBinding : DataBoundVisualBinding, IDesigntimeVisualBinding
    {
        public DesigntimeChartVisualBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        #region IDataStreamElementBinding members

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            // Only the visual designer's request type gets the variant that honours design
            // parameters, so a plain dashboard request always reflects the saved visual.
            if (request is VisualDesignerDashboardRequest)
            {
                return new VisualDesignerVisualContent(VisualDescriptor.Visual, TranslatorBinding, FormatterBinding, request);
            }

            return new ChartVisualContent(VisualDescriptor.Visual, TranslatorBinding, FormatterBinding, request);
        }

        #endregion

        private class VisualDesignerVisualContent : IRawObject
        {
            Visual visual;
            ITranslatorBinding translatorBinding;
            IRequest request;
            IVisualFormatterBinding formatterBinding;

            public VisualDesignerVisualContent(Visual visual, ITranslatorBinding translatorBinding, IVisualFormatterBinding formatterBinding, IRequest request)
            {
                this.visual = visual;
                this.translatorBinding = translatorBinding;
                this.request = request;
                this.formatterBinding = formatterBinding;
            }

            /// <summary>
            /// Writes the dataTranslator property name itself, unlike the ChartVisualContent
            /// version, so WriteTo must not write that name before calling it.
            /// </summary>
            private void WriteTranslatorBinding(IRawObjectWriter writer)
            {
                writer.WritePropertyName("dataTranslator");

                string format = request.GetParameter<string>(DataStreamDesigntimeParameterKeys.TranslatorParameterName);
                // A non-empty parameter is spliced in unparsed as the whole value, so it must
                // already be valid JSON. A null or empty parameter falls back to the binding.
                if (!string.IsNullOrEmpty(format))
                {
                    writer.WriteRawValue(format);
                }
                else
                {
                    writer.WriteStartObject();
                    // With no translator binding, the property is still written, as an empty
                    // object.
                    if (translatorBinding != null)
                    {
                        writer.WriteValue(translatorBinding.GetContent(request));
                    }

                    writer.WriteEndObject();
                }
            }

            private void WriteDataView(IRawObjectWriter writer)
            {
                // The request parameter comes first, then the referenced data view's id, then an
                // empty string. An empty-string parameter still wins, because ?? tests only for
                // null. For example, with no parameter and no DataViewReference the result is "",
                // so dataView.id is always written.
                string dataViewId = request.GetParameter<string>(DataStreamDesigntimeParameterKeys.DataViewIdParameterName)
                    ?? visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty;
                writer.WriteValue(dataViewId);
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                var metadata = visual.GetMetadata();

                writer.WritePropertyName("name");
                writer.WriteValue(visual.Name);
                writer.WritePropertyName("title");
                writer.WriteValue(visual.Title);
                writer.WritePropertyName("id");
                writer.WriteValue(visual.Id);
                writer.WritePropertyName("type");
                // Falls back to the CLR type name when the visual has no metadata or when
                // ClientTypeName is null.
                writer.WriteValue(metadata?.ClientTypeName ?? visual.GetType().Name);

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                WriteDataView(writer);
                writer.WriteEndObject();

                WriteTranslatorBinding(writer);

                writer.WritePropertyName("chart");
                writer.WriteStartObject();
                writer.WritePropertyName("dataSource");
                // formatterBinding is used without a null check, so a formatter binding is
                // required here.
                writer.WriteValue(formatterBinding.GetContent(request));
                writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Writes the same property layout as the designer variant, but only from saved state:
        /// request parameters are never consulted.
        /// </summary>
        private class ChartVisualContent : IRawObject
        {
            Visual visual;
            ITranslatorBinding translatorBinding;
            IRequest request;
            IVisualFormatterBinding formatterBinding;

            public ChartVisualContent(Visual visual, ITranslatorBinding translatorBinding, IVisualFormatterBinding formatterBinding, IRequest request)
            {
                this.visual = visual;
                this.translatorBinding = translatorBinding;
                this.request = request;
                this.formatterBinding = formatterBinding;
            }

            private void WriteTranslatorBinding(IRawObjectWriter writer)
            {
                // Always writes an object, which is empty when there is no translator binding.
                writer.WriteStartObject();
                if (translatorBinding != null)
                {
                    writer.WriteValue(translatorBinding.GetContent(request));
                }

                writer.WriteEndObject();
            }

            private void WriteDataView(IRawObjectWriter writer)
            {
                // A missing reference or a missing data view yields an empty string.
                string dataViewId = visual.DataViewReference?.DataView?.Id.ToString() ?? string.Empty;
                writer.WriteValue(dataViewId);
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                var metadata = visual.GetMetadata();

                writer.WritePropertyName("name");
                writer.WriteValue(visual.Name);
                writer.WritePropertyName("title");
                writer.WriteValue(visual.Title);
                writer.WritePropertyName("id");
                writer.WriteValue(visual.Id);
                writer.WritePropertyName("type");
                writer.WriteValue(metadata?.ClientTypeName ?? visual.GetType().Name);

                writer.WritePropertyName("dataView");
                writer.WriteStartObject();
                writer.WritePropertyName("id");
                WriteDataView(writer);
                writer.WriteEndObject();

                // Here WriteTo writes the property name itself, because this version of
                // WriteTranslatorBinding does not.
                writer.WritePropertyName("dataTranslator");
                WriteTranslatorBinding(writer);

                writer.WritePropertyName("chart");
                writer.WriteStartObject();
                writer.WritePropertyName("dataSource");
                writer.WriteValue(formatterBinding.GetContent(request));
                writer.WriteEndObject();
            }
        }
    }
}
