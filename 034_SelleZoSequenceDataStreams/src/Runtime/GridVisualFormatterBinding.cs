/*
 * Binds a grid visual to its formatter and produces per-request content that writes the grid's
 * format as raw JSON. GetContent takes the visual's "Default" skin and wraps it together with the
 * formatter and the request. The content then parses the skin, lets MergeAdvancedFormatting add to
 * it, and keeps the resulting text for reuse.
 */
using System;
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Extensibility.ServerSide;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class GridVisualFormatterBinding : VisualFormatterBinding<GridFormatter>, IVisualFormatterBinding
    {
        public GridVisualFormatterBinding(VisualDescriptor visualDescriptor) : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            var skin = this.VisualDescriptor.GetVisualSkin("Default");
            return new GridVisualFormatterContent(this.VisualFormatter, skin, request);
        }

        private class GridVisualFormatterContent : VisualFormatterContent<GridFormatter>
        {
            private Lazy<string> format;

            public GridVisualFormatterContent(GridFormatter formatter, string skin, IRequest request) : base(formatter, skin, request)
            {
                // ExecutionAndPublication runs CreateFormat at most once per content instance,
                // even with concurrent writers; any exception it throws is cached and rethrown on
                // later reads.
                this.format = new Lazy<string>(() => CreateFormat(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
            }

            public override void WriteTo(IRawObjectWriter writer)
            {
                writer.WriteRawValue(this.format.Value);
            }

            private string CreateFormat()
            {
                // JObject.Parse requires the skin text to be a JSON object; any other text throws
                // here.
                var jsonBody = JObject.Parse(this.Skin);
                this.MergeAdvancedFormatting(jsonBody);
                return jsonBody.ToString();
            }
        }
    }
}
