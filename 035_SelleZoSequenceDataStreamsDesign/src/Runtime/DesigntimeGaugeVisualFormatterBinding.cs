using Newtonsoft.Json.Linq;
using SelleZo.Sequence.DataStreams.Runtime;
using System;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	/// <summary>
	/// Creates the designtime output of the gauge visual.
	/// </summary>
	sealed class DesigntimeGaugeVisualFormatterBinding : VisualFormatterBinding<GaugeFormatter>, IVisualFormatterBinding, IDataStreamElementBinding
	{
		/// <summary>
		/// Initializes a new instance of the DesigntimeGaugeVisualFormatterBinding class.
		/// </summary>
		/// <param name="visualDescriptor">The visual instance to bind.</param>
		public DesigntimeGaugeVisualFormatterBinding(VisualDescriptor visualDescriptor)
			: base(visualDescriptor)
		{
		}

		/// <summary>
		/// Returns the content for the visual using the specified request for determining the appropriate context and data series.
		/// </summary>
		/// <param name="request">The current request.</param>
		/// <returns>The visual output in the appropriate format.</returns>
		object IDataStreamElementBinding.GetContent(IRequest request)
		{
			// When the visual has no skin of its own, the "Default" skin is asked for.
			string skin = VisualDescriptor.GetVisualSkin("Default");
            Kpi kpi = SelectKpiByRequest(request);

            return new GaugeVisualFormatterContent(VisualFormatter, kpi, skin, request);
		}

        /// <summary>
        /// Selects the KPI using the kpiIdParameter.
        /// </summary>
        /// <param name="request">The request.</param>
        private Kpi SelectKpiByRequest(IRequest request)
        {
            // In the visual designer, the KPI is chosen by an id passed as a request parameter.
            // Otherwise it comes from the visual's KPI reference, which may be null anywhere along
            // the chain.
            if (request.IsVisualDesignerRequest())
            {
                Guid kpiIdParam = request.GetParameter<Guid>(DataStreamDesigntimeParameterKeys.KpiIdParameterName);
                return VisualDescriptor.GetVisualKpiById(kpiIdParam);
            }

            return VisualDescriptor.Visual?.KpiReference?.KPI;
        }
        
		/// <summary>
		/// Class for getting output for gauge.
		/// </summary>
		private class GaugeVisualFormatterContent : DesigntimeVisualFormatterContent<GaugeFormatter>
		{
			Kpi kpi;

            /// <summary>
            /// Initializes a new instance of the GaugeVisualFormatterContent class.
            /// </summary>
            /// <param name="formatter">The visual formatter to use.</param>
            /// <param name="kpi">The kpi to use.</param>
            /// <param name="skin">The skin to use.</param>
            /// <param name="request">The current request.</param>
            public GaugeVisualFormatterContent(GaugeFormatter formatter, Kpi kpi, string skin, IRequest request)
				: base(formatter, skin, request)
			{
                this.kpi = kpi;
			}

            /// <summary>
            /// Apply the request formatting to the Json object.
            /// </summary>
            /// <param name="chartObject">The json object.</param>
            protected override void ApplyRequestFormatting(JObject chartObject)
            {
                base.ApplyRequestFormatting(chartObject);

                // A designer request that is not configured overwrites the skin's band colours
                // with the placeholder palette, matched by position.
                if (Request.IsVisualDesignerRequest() && IsNotConfiguredVisualDesignerRequest())
                {
                    // Assign the notConfigured colorrange in the designer
                    JArray colors = chartObject["colorRange"]["color"] as JArray;

                    // The placeholder palette must have at least as many entries as the colorRange
                    // array, or indexing past its end fails.
                    for(int index = 0; index < colors.Count; index++)
                    {
                        colors[index]["code"] = notConfiguredChartColors[index];
                    }
                }
            }
            
            /// <summary>
            /// Create the formatted content.
            /// </summary>
            protected override JObject CreateFormattedContent()
			{
                // The skin must be JSON with a "chart" object. CreateKpiFormat also needs
                // "dials.dial[0]" when a KPI is present.
                JObject skinObject = JObject.Parse(Skin);

                JToken chartToken = skinObject["chart"];
                // The chart format expects flags as the strings "1" and "0", not as booleans.
                chartToken["showTickValues"] = VisualFormatter.ShowTickValues ? "1" : "0";
                chartToken["showValue"] = VisualFormatter.ShowValue ? "1" : "0";
                chartToken["numberPrefix"] = VisualFormatter.UseAddValuePrefix ? VisualFormatter.AddValuePrefix : string.Empty;
                chartToken["numberSuffix"] = VisualFormatter.UseAddValueSuffix ? VisualFormatter.AddValueSuffix : string.Empty;

                // KPI bands are written before advanced formatting is merged, so the merged
                // settings are applied on top of the KPI output.
                CreateKpiFormat(skinObject);
                MergeAdvancedFormatting(skinObject);

                return skinObject;
            }

            /// <summary>
            /// Creates the KPI format.
            /// </summary>
            /// <param name="skinObject">The json object.</param>
            private void CreateKpiFormat(JObject skinObject)
            {
                if (kpi != null)
                {
                    // Each band starts where the previous one ends and the first starts at the KPI
                    // minimum; the needle also sits at the minimum. For example, min 0 with
                    // segment maxima 30 and 70 gives bands 0–30 and 30–70.
                    double lastMaximumValue = kpi.MinimumValue;
                    skinObject["dials"]["dial"][0]["value"] = lastMaximumValue;
                    JArray colorRangeArray = new JArray();
                    // Segments are assumed to be in ascending order of maximum value; with no
                    // segments the colour range is empty.
                    for(int i = 0; i < kpi.Segments.Count; i++)
                    {
                        JObject tempObject = new JObject
                        (
                            new JProperty("minValue", lastMaximumValue),
                            new JProperty("maxValue", kpi.Segments[i].MaximumValue),
                            new JProperty("code", kpi.Segments[i].Color.GetHexCode())
                        );
                        lastMaximumValue = kpi.Segments[i].MaximumValue;
                        colorRangeArray.Add(tempObject);
                    }

                    JObject colorObject = new JObject(new JProperty("color", colorRangeArray));
                    skinObject["colorRange"] = colorObject;
                }
                else
                {
                    // Without a KPI, the gauge falls back to a fixed scale of 0 to 500.
                    skinObject["chart"]["lowerLimit"] = "0";
                    skinObject["chart"]["upperLimit"] = "500";
                }
            }
        }
    }
}
