/*
 * Produces the formatting JSON for a circular visual. It takes the descriptor's "Default" skin,
 * overwrites fields of its "chart" object from the CircularVisualFormatter's options, and then
 * merges advanced formatting into the result. GetContent builds a new content object for each
 * request. Each content object computes the JSON once, on its first WriteTo, and writes it raw so
 * it is embedded as JSON rather than as a quoted string.
 */
using System;
using Newtonsoft.Json.Linq;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    sealed class CircularVisualFormatterBinding : VisualFormatterBinding<CircularVisualFormatter>, IVisualFormatterBinding, IDataStreamElementBinding
    {
        public CircularVisualFormatterBinding(
            VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {
        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            var skin = this.VisualDescriptor.GetVisualSkin("Default");
            return new CircularVisualFormatterContent(this.VisualFormatter, skin, request);
        }

        class CircularVisualFormatterContent : VisualFormatterContent<CircularVisualFormatter>
        {
            private readonly Lazy<string> format;

            public CircularVisualFormatterContent(
                CircularVisualFormatter formatter,
                string skin,
                IRequest request)
                : base(formatter, skin, request)
            {
                // ExecutionAndPublication makes CreateFormat run at most once even if WriteTo is
                // called from several threads. Repeated writes reuse the same string.
                format = new Lazy<string>(() => this.CreateFormat(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
            }


            private string CreateFormat()
            {
                // The skin must be JSON text whose top-level object has a "chart" object.
                // Otherwise Parse throws, or the assignments below fail on a null chart.
                var skinObject = JObject.Parse(this.Skin);
                var chart = skinObject["chart"];

                // Flags are stored as the strings "1" and "0", not as JSON booleans.
                chart["showLabels"] = this.VisualFormatter.ShowLabels ? "1" : "0";
                chart["showValues"] = this.VisualFormatter.ShowValues ? "1" : "0";
                // Example: with UseAddValuePrefix true and AddValuePrefix "$" the result is "$".
                // With the flag off, or a null prefix, it is an empty string.
                chart["numberPrefix"] = this.VisualFormatter.UseAddValuePrefix ? this.VisualFormatter?.AddValuePrefix ?? string.Empty : string.Empty;
                chart["numberSuffix"] = this.VisualFormatter.UseAddValueSuffix ? this.VisualFormatter?.AddValueSuffix ?? string.Empty : string.Empty;
                chart["showPercentValues"] = this.VisualFormatter.AddValueByPercentage ? "1" : "0";

                // A null or empty position hides the legend and leaves any legendPosition already
                // in the skin as it is.
                if (string.IsNullOrEmpty(this.VisualFormatter.LegendPosition))
                {
                    chart["showLegend"] = "0";
                }
                else
                {
                    chart["showLegend"] = "1";
                    chart["legendPosition"] = this.VisualFormatter?.LegendPosition;
                }

                // The skin's own palette is kept unless the formatter supplies a non-empty one.
                if (!string.IsNullOrEmpty(this.VisualFormatter.ColorPalette))
                {
                    chart["paletteColors"] = this.VisualFormatter.ColorPalette;
                }

                chart["showPercentInToolTip"] = this.VisualFormatter.AddTooltipsByPercentage ? "1" : "0";
                // Receives the whole skin object, after the chart fields above are set, not only
                // the chart node.
                this.MergeAdvancedFormatting(skinObject);
                return skinObject.ToString();
            }

            public override void WriteTo(IRawObjectWriter writer)
            {
                writer.WriteRawValue(format.Value);
            }
        }
    }
}
