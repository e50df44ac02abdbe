/*
 * Produces the design-time chart options for line, column and bar visuals. GetContent takes the
 * descriptor's "Default" skin text and hands it, the bound formatter and the request to a content
 * object. CreateFormattedContent then parses that skin as JSON and overwrites keys of its "chart"
 * object from the formatter settings. It lets MergeAdvancedFormatting run on the result and
 * returns it. The skin is parsed anew on each call, so edits never reach the stored skin text.
 */
using System;
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    /// <summary>
    /// Designtime visual formatter binding for line, column and bar charts
    /// </summary>
    internal sealed class DesigntimeLineColumnBarFormatterBinding : VisualFormatterBinding<LineColumnBarFormatter>, IDesigntimeVisualFormatterBinding
    {
        public DesigntimeLineColumnBarFormatterBinding(VisualDescriptor visualDescriptor) : base(visualDescriptor)
        {
        }

        /// <summary>
        /// The skin name is always "Default"; the request does not affect which skin is used and is
        /// only passed on to the content object.
        /// </summary>
        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            var skin = this.VisualDescriptor.GetVisualSkin("Default");

            return new LineColumnBarFormatterContent(this.VisualFormatter, skin, request);
        }

        /// <summary>
        /// Displays data in a line and or column and/or bar chart
        /// </summary>
        private class LineColumnBarFormatterContent : DesigntimeVisualFormatterContent<LineColumnBarFormatter>
        {

            public LineColumnBarFormatterContent(LineColumnBarFormatter formatter, string skin, IRequest request) : base(formatter, skin, request)
            {

            }

            /// <summary>
            /// Loads the formatter skin(template) and builds the skin content
            /// </summary>
            /// <returns></returns>
            protected override JObject CreateFormattedContent()
            {
                // The skin must be JSON text holding a "chart" object: JObject.Parse throws on
                // malformed text, and without "chart" the assignments below fail on a null token.
                var formattedSkin = JObject.Parse(this.Skin);

                JToken formatter = formattedSkin["chart"];
                // Each label is written even when its switch is off. An empty string then replaces
                // whatever the skin held, so turning ShowCategory off clears an axis name set in
                // the skin.
                formatter["xAxisName"] = this.VisualFormatter.ShowCategory ? this.VisualFormatter.ShowCategoryText : string.Empty;
                formatter["yAxisName"] = this.VisualFormatter.ShowValue ? this.VisualFormatter.ShowValueText : string.Empty;
                formatter["numberPrefix"] = this.VisualFormatter.UseAddValuePrefix ? this.VisualFormatter.AddValuePrefix : string.Empty;
                formatter["numberSuffix"] = this.VisualFormatter.UseAddValueSuffix ? this.VisualFormatter.AddValueSuffix : string.Empty;

                // There are three grid cases. Null or empty hides the division lines with alpha
                // "0". "Dashed" in any letter case, e.g. "dashed", gives grey dashed lines at
                // alpha "50". Any other non-empty value, e.g. "Solid", gives solid light lines
                // with alternating grid bands. All values are written as strings.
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
                    formatter["divLineAlpha"] = "100";
                    formatter["divLineThickness"] = "1";
                    formatter["divlineColor"] = "#cccccc";
                    formatter["showAlternateHGridColor"] = "1";
                    formatter["showAlternateVGridColor"] = "1";
                }

                // The palette is only written when set, so an empty ColorPalette keeps the skin's
                // own paletteColors.
                if (!string.IsNullOrEmpty(this.VisualFormatter.ColorPalette))
                {
                    formatter["paletteColors"] = (JToken)this.VisualFormatter.ColorPalette;
                }

                // Runs after every standard key above has been set, so it sees the finished chart
                // options.
                MergeAdvancedFormatting(formattedSkin);

                return formattedSkin;
            }
        }
    }
}
