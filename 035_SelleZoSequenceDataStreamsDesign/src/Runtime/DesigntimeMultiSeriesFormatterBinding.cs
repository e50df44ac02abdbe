/*
 * Builds design-time chart options for multi-series visuals. The "Default" skin is parsed as JSON,
 * its "chart" object is overwritten from the MultiSeriesFormatter settings, and
 * MergeAdvancedFormatting runs last. Besides prefix, suffix, axis titles, grid lines and palette,
 * it also switches the legend on or off. Axis titles come from UseShowCategory/ShowCategory and
 * UseShowValue/ShowValue, where ShowCategory and ShowValue hold the text itself.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;
using System;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeMultiSeriesFormatterBinding :
        VisualFormatterBinding<MultiSeriesFormatter>, IDesigntimeVisualFormatterBinding
    {
        public DesigntimeMultiSeriesFormatterBinding(VisualDescriptor visualDescriptor) : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            var skin = this.VisualDescriptor.GetVisualSkin("Default");

            return new MultiSeriesFormatterBindingContent(this.VisualFormatter, skin, request);
        }

        private class MultiSeriesFormatterBindingContent : DesigntimeVisualFormatterContent<MultiSeriesFormatter>
        {
            public MultiSeriesFormatterBindingContent(MultiSeriesFormatter formatter, string skin, IRequest request) : base(formatter, skin, request)
            {
            }

            protected override JObject CreateFormattedContent()
            {
                var formattedSkin = JObject.Parse(this.Skin);
                
                var formatter = formattedSkin["chart"];

                // With the switch on, a null prefix or suffix becomes an empty string. With it
                // off, the key is still written as empty, which clears any value from the skin.
                formatter["numberPrefix"] = this.VisualFormatter.UseAddValuePrefix ? this.VisualFormatter?.AddValuePrefix ?? String.Empty : string.Empty;
                formatter["numberSuffix"] = this.VisualFormatter.UseAddValueSuffix ? this.VisualFormatter?.AddValueSuffix ?? String.Empty : string.Empty;
                formatter["xAxisName"] = this.VisualFormatter.UseShowCategory ? this.VisualFormatter.ShowCategory : string.Empty;
                formatter["yAxisName"] = this.VisualFormatter.UseShowValue ? this.VisualFormatter.ShowValue : string.Empty;

                // An empty LegendPosition hides the legend and leaves any legendPosition in the
                // skin untouched. A value such as "bottom" shows the legend and copies the value
                // as given.
                if (string.IsNullOrEmpty(this.VisualFormatter.LegendPosition))
                {
                    formatter["showLegend"] = "0";
                }
                else
                {
                    formatter["showLegend"] = "1";
                    formatter["legendPosition"] = this.VisualFormatter?.LegendPosition;
                }

                // Null or empty hides the division lines. "Dashed", ignoring case, gives grey
                // dashed lines at alpha "50". Any other value gives solid light lines with
                // alternating H and V grid bands.
                if (string.IsNullOrEmpty(this.VisualFormatter.GridLines))
                {
                    formatter["divLineDashed"] = "0";
                    formatter["divLineAlpha"] = "0";
                }
                else if (this.VisualFormatter.GridLines.Equals("Dashed", StringComparison.OrdinalIgnoreCase))
                {
                    formatter["divLineDashed"] = "1";
                    formatter["divLineIsDashed"] = "1";
                    formatter["divlineColor"] = "#999999";
                    formatter["divLineAlpha"] = "50";
                    formatter["divLineDashLen"] = "1";
                    formatter["divLineGapLen"] = "1";
                }
                else
                {
                    formatter["divLineDashed"] = "0";
                    formatter["divLineIsDashed"] = "0";
                    formatter["divLineThickness"] = "1";
                    formatter["divLineAlpha"] = "100";
                    formatter["divlineColor"] = "#cccccc";
                    formatter["showAlternateHGridColor"] = "1";
                    formatter["showAlternateVGridColor"] = "1";
                }              

                // Only a non-empty palette replaces the skin's paletteColors.
                if (!string.IsNullOrEmpty(this.VisualFormatter.ColorPalette))
                {
                    formatter["paletteColors"] = (JToken)this.VisualFormatter.ColorPalette;
                }

                MergeAdvancedFormatting(formattedSkin);

                return formattedSkin;
            }
        }
    }
}
