/*
 * Builds the chart configuration JSON for line, column and bar visuals from the visual's "Default"
 * skin. It applies axis names, value prefix and suffix, grid line style and palette from the
 * formatter, then merges advanced formatting. GetContent returns a content object that does this
 * work lazily and only once, the first time WriteTo runs, and then writes the resulting text raw
 * into the output. Advanced formatting is merged after all the settings here, so it has the final
 * say over any key they set.
 */
using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SelleZo.Sequence.Data.Modeling;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class LineColumnBarFormatterBinding : VisualFormatterBinding<LineColumnBarFormatter>, IDataStreamElementBinding
    {
        public LineColumnBarFormatterBinding(VisualDescriptor visualDescriptor) : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {

            var skin = this.VisualDescriptor.GetVisualSkin("Default");
            return new LineColumnBarFormatterContent(this.VisualFormatter, skin, request);
        }

        private class LineColumnBarFormatterContent : VisualFormatterContent<LineColumnBarFormatter>
        {
            private Lazy<string> format;
            public LineColumnBarFormatterContent(LineColumnBarFormatter formatter, string skin, IRequest request) : base(formatter, skin, request)
            {
                this.format = new Lazy<string>(() => CreateFormat(), LazyThreadSafetyMode.ExecutionAndPublication);
            }

            private string CreateFormat()
            {
                var skinObject = JObject.Parse(this.Skin);
                var chartObjectNode = skinObject["chart"];


                // An axis name is set to an empty string when its show flag is off, so any name in
                // the skin is replaced rather than kept.
                chartObjectNode["xAxisName"] = this.VisualFormatter.ShowCategory ? this.VisualFormatter.ShowCategoryText : string.Empty;
                chartObjectNode["yAxisName"] = this.VisualFormatter.ShowValue ? this.VisualFormatter.ShowValueText : string.Empty;
                // With the flag on, a null prefix or suffix also becomes an empty string.
                chartObjectNode["numberPrefix"] = this.VisualFormatter.UseAddValuePrefix ? this.VisualFormatter?.AddValuePrefix ?? string.Empty : string.Empty;
                chartObjectNode["numberSuffix"] = this.VisualFormatter.UseAddValueSuffix ? this.VisualFormatter?.AddValueSuffix ?? string.Empty : string.Empty;

                // When no grid line style is set, the division lines are hidden by making them
                // fully transparent.
                if (string.IsNullOrEmpty(this.VisualFormatter.GridLines))
                {
                    chartObjectNode["divLineDashed"] = "0";
                    chartObjectNode["divLineAlpha"] = "0";
                    chartObjectNode["divLineIsDashed"] = "0";
                }
                else if (this.VisualFormatter.GridLines.Equals("Dashed", StringComparison.OrdinalIgnoreCase))
                {
                    // Reached for "Dashed" in any letter case, giving grey dashes one unit long
                    // with one-unit gaps at alpha 50.
                    chartObjectNode["divLineDashed"] = "1";
                    chartObjectNode["divLineIsDashed"] = "1";
                    chartObjectNode["divlineColor"] = "#999999";
                    chartObjectNode["divLineAlpha"] = "50";
                    chartObjectNode["divLineDashLen"] = "1";
                    chartObjectNode["divLineGapLen"] = "1";
                }
                else
                {
                    // Any other non-empty value lands here and gets solid, opaque lines with
                    // alternating horizontal and vertical grid colors.
                    chartObjectNode["divLineDashed"] = "0";
                    chartObjectNode["divLineIsDashed"] = "0";
                    chartObjectNode["divLineAlpha"] = "100";
                    chartObjectNode["divlineColor"] = "#cccccc";
                    chartObjectNode["showAlternateHGridColor"] = "1";
                    chartObjectNode["showAlternateVGridColor"] = "1";
                    chartObjectNode["divLineThickness"] = "1";
                }

                if (!string.IsNullOrEmpty(this.VisualFormatter.ColorPalette))
                {
                    // The palette string is copied as it is; an empty one leaves the skin's own
                    // palette untouched.
                    chartObjectNode["paletteColors"] = this.VisualFormatter.ColorPalette;
                }

                //Advanced Formatting
                this.MergeAdvancedFormatting(skinObject);

                //serializacija
                return skinObject.ToString();
            }

            public override void WriteTo(IRawObjectWriter writer)
            {
                // The first call builds the JSON; later calls reuse the same text.
                writer.WriteRawValue(this.format.Value);
            }

        }
    }
}
