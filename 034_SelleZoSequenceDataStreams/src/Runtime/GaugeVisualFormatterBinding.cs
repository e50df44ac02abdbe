/*
 * Produces the chart configuration JSON for a gauge. It starts from the visual's "Default" skin
 * and overlays settings from the gauge formatter and, when one is linked, from the visual's KPI.
 * The content object builds the JSON once, lazily and thread-safely, on the first WriteTo, and
 * writes it raw so it is embedded as JSON rather than as a quoted string. Formatter flags become
 * "1" or "0" strings, prefixes and suffixes are blanked when switched off, and KPI segments become
 * a color range. Advanced formatting is merged last, so it can override anything set before it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class GaugeVisualFormatterBinding : VisualFormatterBinding<GaugeFormatter>, IDataStreamElementBinding
    {
        public GaugeVisualFormatterBinding(VisualDescriptor visualDescriptor)
            : base(visualDescriptor)
        {

        }

        object IDataStreamElementBinding.GetContent(IRequest request)
        {

            var skin = this.VisualDescriptor.GetVisualSkin("Default");

            // The KPI is optional; a missing reference gives null, which later selects a fixed
            // scale instead of KPI ranges.
            var kpi = VisualDescriptor.Visual.KpiReference?.KPI;

            return new GaugeVisualFormatterContent(this.VisualFormatter, kpi, skin, request);
        }

        private class GaugeVisualFormatterContent : VisualFormatterContent<GaugeFormatter>
        {
            private Lazy<string> format;
            private Kpi kpi;
            public GaugeVisualFormatterContent(GaugeFormatter formatter, Kpi kpi, string skin, IRequest request)
                : base(formatter, skin, request)
            {
                this.kpi = kpi;
                this.format = new Lazy<string>(() => CreateFormat(), LazyThreadSafetyMode.ExecutionAndPublication);
            }

            public override void WriteTo(IRawObjectWriter writer)
            {
                writer.WriteRawValue(this.format.Value);
            }

            private string CreateFormat()
            {
                var skinObject = JObject.Parse(this.Skin);

                // The settings below are written straight into the skin's "chart" object in place,
                // so the skin is expected to contain one.
                var chartObjectNode = skinObject["chart"];

                chartObjectNode["showTickValues"] = this.VisualFormatter.ShowTickValues ? "1" : "0";
                chartObjectNode["showValue"] = this.VisualFormatter.ShowValue ? "1" : "0";
                chartObjectNode["numberPrefix"] = this.VisualFormatter.UseAddValuePrefix ? this.VisualFormatter.AddValuePrefix : string.Empty;
                chartObjectNode["numberSuffix"] = this.VisualFormatter.UseAddValueSuffix ? this.VisualFormatter.AddValueSuffix : string.Empty;

                CreateKpiFormat(skinObject);

                //Advanced Formatting
                this.MergeAdvancedFormatting(skinObject);

                //serializacija
                return skinObject.ToString();

            }

            private void CreateKpiFormat (JObject skinObject)
            {
                if (kpi!=null)
                {
                    var currentLowerValue = this.kpi.MinimumValue;
                    // The first dial starts at the KPI minimum; the skin must already hold
                    // dials.dial as an array.
                    skinObject["dials"]["dial"][0]["value"] = currentLowerValue;
                    var colorRangeArray = new JArray();
                    // Each segment runs from the previous segment's maximum up to its own, e.g. a
                    // minimum of 0 with segment maxima 30 and 70 gives the ranges 0 to 30 and 30
                    // to 70.
                    for (int i = 0; i < this.kpi.Segments.Count; i++)
                    {
                        var segmentObject = new JObject(
                            new JProperty("minValue", currentLowerValue),
                            new JProperty("maxValue", this.kpi.Segments[i].MaximumValue),
                            new JProperty("code", this.kpi.Segments[i].Color.GetHexCode()));
                        currentLowerValue = this.kpi.Segments[i].MaximumValue;
                        colorRangeArray.Add(segmentObject);
                    }
                    var kpicolorRangeObject = new JObject(new JProperty("color", colorRangeArray));
                    skinObject["colorRange"] = kpicolorRangeObject;
                }
                else
                {
                    // Without a KPI, the gauge gets a fixed scale from 0 to 500.
                    skinObject["chart"]["lowerLimit"] = "0";
                    skinObject["chart"]["upperLimit"] = "500";
                }

            }
        }
    }
}
