/*
 * Produces design-time formatting for circular charts by copying the formatter's settings onto a
 * JSON skin. GetContent fetches the descriptor's skin string and wraps it together with the
 * formatter and the request. CreateFormattedContent later parses that skin, overwrites keys under
 * its "chart" object, and then applies advanced formatting to the whole skin.
 */
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    sealed class DesigntimeCircularVisualFormatterBinding : VisualFormatterBinding<CircularVisualFormatter>, IDesigntimeVisualFormatterBinding
    {
        public DesigntimeCircularVisualFormatterBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            // "Default" is passed to the descriptor's skin lookup. The returned string is parsed
            // as JSON later, not here.
            string skin = VisualDescriptor.GetVisualSkin("Default");
            return new CircularVisualFormatterContent(VisualFormatter, skin, request);
        }

        private class CircularVisualFormatterContent : DesigntimeVisualFormatterContent<CircularVisualFormatter>
        {
            public CircularVisualFormatterContent(CircularVisualFormatter formatter, string skin, IRequest request)
                : base(formatter, skin, request)
            {
            }

            protected override JObject CreateFormattedContent()
            {
                // Setting the properties
                JObject skinObject = JObject.Parse(Skin);
                // The skin must contain a "chart" object. Otherwise the indexer returns null and
                // the assignments below throw.
                JToken chartObject = skinObject["chart"];

                // Flags are stored as the strings "1" and "0", not as JSON booleans.
                chartObject["showLabels"] = VisualFormatter.ShowLabels ? "1" : "0";
                chartObject["showValues"] = VisualFormatter.ShowValues ? "1" : "0";
                // The prefix is written only when UseAddValuePrefix is set; otherwise an empty
                // string is written even if AddValuePrefix has text.
                chartObject["numberPrefix"] = VisualFormatter.UseAddValuePrefix ? VisualFormatter?.AddValuePrefix ?? string.Empty : string.Empty;
                chartObject["numberSuffix"] = VisualFormatter.UseAddValueSuffix ? VisualFormatter?.AddValueSuffix ?? string.Empty : string.Empty;
                chartObject["showPercentValues"] = VisualFormatter.AddValueByPercentage ? "1" : "0";
                // An empty position hides the legend and leaves any legendPosition from the skin
                // in place.
                if (string.IsNullOrEmpty(VisualFormatter.LegendPosition))
                {
                    chartObject["showLegend"] = "0";
                }
                else
                {
                    chartObject["showLegend"] = "1";
                    chartObject["legendPosition"] = VisualFormatter?.LegendPosition;
                }

                // Without a palette, the skin's own paletteColors value is kept.
                if (!string.IsNullOrEmpty(VisualFormatter.ColorPalette))
                {
                    chartObject["paletteColors"] = VisualFormatter.ColorPalette;
                }

                chartObject["showPercentInToolTip"] = VisualFormatter.AddTooltipsByPercentage ? "1" : "0";

                // Runs after the chart keys are set and works on the whole skin object.
                MergeAdvancedFormatting(skinObject);

                return skinObject;
            }
        }
    }
}
