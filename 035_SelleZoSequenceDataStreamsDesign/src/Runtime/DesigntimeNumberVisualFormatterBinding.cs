/*
 * Builds the design-time options for a big-number visual from the "Default" skin. The skin is
 * parsed as JSON, and the font weight and display format inside its "value" object are set from
 * NumberFormatter. MergeAdvancedFormatting then runs on the result.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeNumberVisualFormatterBinding :
        VisualFormatterBinding<NumberFormatter>
    {
        public DesigntimeNumberVisualFormatterBinding(VisualDescriptor visualDescriptor) : base(visualDescriptor)
        {
            
        }

        public object GetContent(IRequest request)
        {
            var skin = this.VisualDescriptor.GetVisualSkin("Default");


            return new NumberVisualFormatterContent(this.VisualFormatter, skin, request);
        }

        private class NumberVisualFormatterContent : DesigntimeVisualFormatterContent<NumberFormatter>
        {
            public NumberVisualFormatterContent(NumberFormatter formatter, string skin, IRequest request) : base(formatter, skin, request)
            {

            }

            protected override JObject CreateFormattedContent()
            {
                var formattedSkin = JObject.Parse(this.Skin);

                var formatter = formattedSkin["value"];
                var addValuePrefix = this.VisualFormatter.UseAddValuePrefix ? this.VisualFormatter.AddValuePrefix : string.Empty;
                var addValueSuffix = this.VisualFormatter.UseAddValueSuffix ? this.VisualFormatter.AddValueSuffix : string.Empty;
                // The skin's "value" object must already contain a "css" object, or this indexing
                // fails on a null token.
                formatter["css"]["font-weight"] = this.VisualFormatter.FontWeight;
                // The format is the prefix, then the literal placeholder {0}, then the suffix. For
                // example, prefix "$" and suffix " k" give "${0} k", and with both switches off
                // the format is just "{0}". A null prefix or suffix interpolates as nothing.
                formatter["format"] = $"{addValuePrefix}" + "{" + "0" + "}" + $"{addValueSuffix}";

                MergeAdvancedFormatting(formattedSkin);

                return formattedSkin;
            }          
        }
    }
}
