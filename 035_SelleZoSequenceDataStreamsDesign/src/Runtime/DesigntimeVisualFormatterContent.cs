/*
 * Base for design-time formatter content, which produces output in a fixed order. The subclass
 * builds the JSON object, request-specific designer formatting is applied, and the result is
 * written as raw JSON. For designer requests the saved advanced formatting is skipped and any
 * unsaved format passed as a request parameter is merged in. A request without a query name gets a
 * grey palette.
 */
using Newtonsoft.Json.Linq;
using System;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	internal abstract class DesigntimeVisualFormatterContent<T> : VisualFormatterContent<T> where T : VisualFormatter
	{
		protected DesigntimeVisualFormatterContent(T visualFormatter, string skin, IRequest request)
			: base(visualFormatter, skin, request)
		{

		}

		protected abstract JObject CreateFormattedContent();

		public sealed override void WriteTo(IRawObjectWriter writer)
		{
			var chartObject = this.CreateFormattedContent();
			this.ApplyRequestFormatting(chartObject);
			writer.WriteRawValue(chartObject.ToString());
		}

		protected virtual void ApplyRequestFormatting(JObject chartObject)
		{
			if (this.Request.IsVisualDesignerRequest())
			{
				string unsavedChartFormat = this.Request.GetParameter<string>(DataStreamDesigntimeParameterKeys.FormatParameterName);
				if (!String.IsNullOrEmpty(unsavedChartFormat))
				{
					JObject unsavedFormatObject = JObject.Parse(unsavedChartFormat);
					// Union merge appends the unsaved format's array items that are not already
					// present instead of replacing arrays, while its scalar values overwrite the
					// built ones.
					chartObject.Merge(unsavedFormatObject, new Newtonsoft.Json.Linq.JsonMergeSettings() { MergeArrayHandling = MergeArrayHandling.Union });
				}

				if (this.IsNotConfiguredVisualDesignerRequest() && chartObject["chart"] != null)
				{
					// The seven greys are joined into one comma-separated string,
					// "#777777,#afafb0,…,#555555". It is set only when a chart section exists.
					chartObject["chart"]["paletteColors"] = String.Join(",", notConfiguredChartColors);
				}
			}
		}

		protected override void MergeAdvancedFormatting(JObject currentFormat)
		{
			if (this.Request.IsVisualDesignerRequest())
			{
				return;
			}

			base.MergeAdvancedFormatting(currentFormat);
		}

		protected bool IsNotConfiguredVisualDesignerRequest()
		{
			String queryName = this.Request.GetParameter<string>(DataStreamDesigntimeParameterKeys.QueryNameParameterName);
			return String.IsNullOrEmpty(queryName);
		}

		protected static readonly string[] notConfiguredChartColors = new[]
		{
			"#777777",
			"#afafb0",
			"#e5e4e4",
			"#cbcbcb",
			"#afafaf",
			"#888888",
			"#555555"
		};

	}
}
