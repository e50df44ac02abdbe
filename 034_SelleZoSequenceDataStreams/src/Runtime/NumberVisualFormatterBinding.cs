/*
 * Builds the display settings JSON for a single-number visual from its "Default" skin. It sets the
 * value's font weight and a composite format string, then merges advanced formatting. The content
 * object computes the JSON once, on the first WriteTo, and writes it raw.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class NumberVisualFormatterBinding : VisualFormatterBinding<NumberFormatter>, IDataStreamElementBinding
    {
        public NumberVisualFormatterBinding(VisualDescriptor visualDescriptor) : base(visualDescriptor)
        {

        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {

            var skin = this.VisualDescriptor.GetVisualSkin("Default"); 

            return new NumberVisualFormatterContent(this.VisualFormatter, skin, request);
        }

        private class NumberVisualFormatterContent : VisualFormatterContent<NumberFormatter>
        {
            private Lazy<string> format;
            public NumberVisualFormatterContent(NumberFormatter formatter, string skin, IRequest request) : base(formatter, skin, request)
            {
                this.format = new Lazy<string>(() => CreateFormat(), LazyThreadSafetyMode.ExecutionAndPublication);
            }

            public override void WriteTo(IRawObjectWriter writer)
            {
                writer.WriteRawValue(this.format.Value);
            }

            private string CreateFormat()
            {
                var skinObject = JObject.Parse(this.Skin);

                var valueObjectNode = skinObject["value"];

                // A disabled prefix or suffix adds nothing to the format string.
                var prefix = this.VisualFormatter.UseAddValuePrefix ? this.VisualFormatter.AddValuePrefix : string.Empty;
                var suffix = this.VisualFormatter.UseAddValueSuffix ? this.VisualFormatter.AddValueSuffix : string.Empty;

                // Writes into the skin's existing value.css object, which the skin is expected to
                // provide.
                valueObjectNode["css"]["font-weight"] = this.VisualFormatter.FontWeight;
                // The doubled braces produce a literal {0} placeholder between the prefix and
                // suffix, e.g. prefix "$" and suffix " USD" give "${0} USD".
                valueObjectNode["format"] = $"{prefix}{{0}}{suffix}";


                //Advanced Formatting
                this.MergeAdvancedFormatting(skinObject);

                //serializacija---------------------------------------------------------
                return skinObject.ToString();
            }
        }
    }

}
