/*
 * Builds the chart configuration JSON for multi-series visuals from the visual's "Default" skin.
 * It overlays number prefix and suffix, axis names, legend, grid lines and palette taken from the
 * formatter, then merges advanced formatting last. The content object defers this work until the
 * first WriteTo and caches the text in a thread-safe lazy value, which it writes raw. Here the
 * axis names come from ShowCategory and ShowValue themselves, switched on by the separate
 * UseShowCategory and UseShowValue flags.
 */
using System;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.DataStreams.Runtime;
using Newtonsoft.Json;
using SelleZo.Sequence.Data.Modeling;
using System.Threading;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class MultiSeriesFormatterBinding : VisualFormatterBinding<MultiSeriesFormatter>, IDataStreamElementBinding
    {
        public MultiSeriesFormatterBinding(VisualDescriptor visualDescriptor) : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {

            var skin = this.VisualDescriptor.GetVisualSkin("Default");
            return new MultiSeriesFormatterContent(this.VisualFormatter, skin, request);
        }

        private class MultiSeriesFormatterContent : VisualFormatterContent<MultiSeriesFormatter>
        {
            private Lazy<string> format;
            public MultiSeriesFormatterContent(MultiSeriesFormatter formatter, string skin, IRequest request) : base(formatter, skin, request)
            {
                // ExecutionAndPublication makes concurrent writers share a single CreateFormat run
                // and its result.
                this.format = new Lazy<string>(() => CreateFormat(), LazyThreadSafetyMode.ExecutionAndPublication);
            }

            public override void WriteTo(IRawObjectWriter writer)
            {
                writer.WriteRawValue(this.format.Value);
            }

            private string CreateFormat()
            {
                var skinObject = JObject.Parse(this.Skin);
                var chartObjectNode = skinObject["chart"];

                // With the flag off, the key is set to an empty string rather than left as the
                // skin had it, and a null value with the flag on becomes empty too.
                chartObjectNode["numberPrefix"] = this.VisualFormatter.UseAddValuePrefix ? this.VisualFormatter?.AddValuePrefix ?? string.Empty : string.Empty;
                chartObjectNode["numberSuffix"] = this.VisualFormatter.UseAddValueSuffix ? this.VisualFormatter?.AddValueSuffix ?? string.Empty : string.Empty;

                // Axis names follow the same rule: the text when the Use flag is on, otherwise an
                // empty string.
                chartObjectNode["xAxisName"] = this.VisualFormatter.UseShowCategory ? this.VisualFormatter.ShowCategory : string.Empty;
                chartObjectNode["yAxisName"] = this.VisualFormatter.UseShowValue ? this.VisualFormatter.ShowValue : string.Empty;

                // An empty legend position turns the legend off; any other value turns it on and
                // is passed through unchanged as legendPosition.
                if (string.IsNullOrEmpty(this.VisualFormatter.LegendPosition))
                {
                    chartObjectNode["showLegend"] = "0";
                }
                else
                {
                    chartObjectNode["showLegend"] = "1";
                    chartObjectNode["legendPosition"] = this.VisualFormatter?.LegendPosition;
                }

                // Grid line rules: an empty style hides the division lines at alpha 0, and
                // "Dashed" in any case gives grey half-transparent dashes. Every other value gives
                // solid lines with alternating band colors.
                if (string.IsNullOrEmpty(this.VisualFormatter.GridLines))
                {
                    chartObjectNode["divLineDashed"] = "0";
                    chartObjectNode["divLineAlpha"] = "0";
                    chartObjectNode["divLineIsDashed"] = "0";
                }
                else if (this.VisualFormatter.GridLines.Equals("Dashed", StringComparison.OrdinalIgnoreCase))
                {
                    chartObjectNode["divLineDashed"] = "1";
                    chartObjectNode["divLineIsDashed"] = "1";
                    chartObjectNode["divlineColor"] = "#999999";
                    chartObjectNode["divLineAlpha"] = "50";
                    chartObjectNode["divLineDashLen"] = "1";
                    chartObjectNode["divLineGapLen"] = "1";
                }
                else
                {
                    chartObjectNode["divLineDashed"] = "0";
                    chartObjectNode["divLineIsDashed"] = "0";
                    chartObjectNode["divLineAlpha"] = "100";
                    chartObjectNode["divlineColor"] = "#cccccc";
                    chartObjectNode["showAlternateHGridColor"] = "1";
                    chartObjectNode["showAlternateVGridColor"] = "1";
                    chartObjectNode["divLineThickness"] = "1";
                }

                // Only a non-empty palette overrides the one in the skin.
                if (!string.IsNullOrEmpty(this.VisualFormatter.ColorPalette))
                {
                    chartObjectNode["paletteColors"] = this.VisualFormatter.ColorPalette;
                }

                //Advanced Formatting
                this.MergeAdvancedFormatting(skinObject);

                //serializacija
                return skinObject.ToString();
                
            }

        }
    }
}
