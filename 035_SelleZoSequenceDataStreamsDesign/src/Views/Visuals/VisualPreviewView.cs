/*
 * Renders a live preview of the visual being designed. On pre-render it registers the style sheets
 * and client scripts the dashboard preview needs. It then fills a hidden field with a JSON request
 * holding three things: the data stream ID, a dashboard layout fetched from the design service for
 * the editor's current query, format, KPI and translator, and fixed sample data. The sample rows
 * and the translator options share field names, so the preview has values to plot. SaveTo is
 * empty, so this view adds nothing when the visual is saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Design.Contracts;
using SelleZo.Sequence.DataStreams.Design.Runtime;
using SelleZo.Sequence.Design.Drawing;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public class VisualPreviewView : VisualComponentDesignerView
	{
		#region HTML Mappings
		protected HiddenField HiddenFormatterContent;
		#endregion

		#region Fields
		/// <summary>
		/// Built once by the static initializer and shared by every instance.
		/// </summary>
		private static string multiSeriestranslator = CreateMultiSeriesTranslator();
		/// <summary>
		/// Labels come from fldLabel and values from fldData2, so with the sample rows the preview
		/// shows A to E with 6, 7, 8, 15 and 32.
		/// </summary>
		private static string tableToLabelValueDataTranslator = "{ \"id\": \"tableToLabelValueDataTranslator\", \"options\": { \"labelProperty\": \"fldLabel\", \"valueProperty\": \"fldData2\" } }";
		/// <summary>
		/// Points the scalar preview at fldData4, whose sample values are 12, 13, 14, 13 and 43.
		/// </summary>
		private static string scalarTranslator = "{ \"id\": \"scalarTranslator\", \"options\": { \"valueProperty\": \"fldData4\" } }";
		/// <summary>
		/// One JSON result entry with status 200 and five rows labelled A to E, built once and
		/// reused.
		/// </summary>
		private static string sampleData = CreateSampleData();
		#endregion

		#region Properties
		/// <summary>
		/// The host's root component must be a DataStream; the cast throws for any other type.
		/// </summary>
		private DataStream DataStream
		{
			get { return (DataStream)Host.RootComponent; }
		}
		#endregion

		#region VisualComponentDesignerView Members
		public override void SaveTo(Visual component)
		{
		}
		#endregion

		#region Web Designer Events Handlers
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RegisterScriptReference();
			var requestBuilder = new StringBuilder();
			// The JSON is built by concatenation. Only the ID is quoted, through JsUtil, and "N"
			// formats it as 32 hex digits without hyphens. The dashboard layout and the sample
			// data are inserted as raw text, so each must already be valid JSON for the result to
			// parse on the client.
			requestBuilder.Append("{\"dataStreamId\":" + JsUtil.EncloseJsValueString(DataStream.Id.ToString("N")) + ",");
			requestBuilder.Append("\"visualDesignerDashboard\":" + CreateSampleDashboard() + ",");
			requestBuilder.Append("\"dummyData\": " + sampleData + " }");
			HiddenFormatterContent.Value = requestBuilder.ToString();
			HiddenFormatterContent.RegisterControlOnClient(this);
		}
		#endregion

        private void RegisterScriptReference()
        {
            var sm = ScriptManager.GetCurrent(Page);
            // Each style sheet is added as a link whose ID is its name whenever the page has a
            // header.
            RegisterStyleSheet("jqueryui1816custom", PathUtil.SharedResourcesVirtualPath + "styles/jquery-ui-1.8.16.custom.css");
            RegisterStyleSheet("dashboardstyles", PathUtil.SharedResourcesVirtualPath + "Components/DataStreams/Themes/Default/Dahboard.css");
            
            // Every path is passed through GetFingerprint before it is registered.
            var jQueryReference = new ScriptReference(UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jquery/jquery-1.9.1.min.js"));
            var jQueryUIScriptReference = new ScriptReference(UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jquery/jquery-ui.js"));
            var kendoScriptReference = new ScriptReference(UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/kendo/kendo.custom.min.js"));
            var dashboardScriptReference = new ScriptReference(UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/DataStreams/js/dashboard.min.js"));
			var visualDesignerTransport = new ScriptReference(UrlUtility.GetFingerprint("~/Web/UI/Analytics/Resources/JavaScript/visualDesigner.data.transport.min.js"));

            // Each include has its own key, since ClientScriptManager keeps only the first
            // include registered under a key.
            Page.ClientScript.RegisterClientScriptInclude("fusionchartsjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/fusioncharts.js"));
            Page.ClientScript.RegisterClientScriptInclude("fusionchartschartsjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/fusioncharts.charts.js"));
            Page.ClientScript.RegisterClientScriptInclude("fusionchartswidgetsjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/fusioncharts.widgets.js"));
            Page.ClientScript.RegisterClientScriptInclude("fusionchartsthemejs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/themes/fusioncharts.theme.fint.js"));
            
            // ScriptManager emits references in the order added, so jQuery comes before jQuery UI,
            // which requires it, and before the Kendo and dashboard scripts.
            sm.Scripts.Add(jQueryReference);
            sm.Scripts.Add(jQueryUIScriptReference);
            sm.Scripts.Add(kendoScriptReference);
            sm.Scripts.Add(dashboardScriptReference);
			sm.Scripts.Add(visualDesignerTransport);
        }

		private string CreateSampleDashboard()
		{
			// A new service is created per call and asked for the dashboard layout of this
			// visual's ID within the current data stream.
			DataStreamDesignService service = new DataStreamDesignService();
			var request = new VisualDesignerDashboardRequest() { VisualId = Component.Id };

			// The parameters carry the editor's unsaved state. The KPI value is null when no KPI
			// editor is registered, because of the null-conditional access.
			request.Parameters.Add(DataStreamDesigntimeParameterKeys.LoadDesigntimeConfiguration, true);
            request.Parameters.Add(DataStreamDesigntimeParameterKeys.DataViewIdParameterName, Guid.Empty.ToString());
            request.Parameters.Add(DataStreamDesigntimeParameterKeys.QueryNameParameterName, Editor.SelectedQueryName);
            request.Parameters.Add(DataStreamDesigntimeParameterKeys.FormatParameterName, Editor.VisualFormatterEditor.Format);
            request.Parameters.Add(DataStreamDesigntimeParameterKeys.KpiIdParameterName, Editor.VisualKpiEditor?.SelectedKpi);
            // The translator parameter is added only when the visual has one, and it carries the
            // sample options chosen by the translator's runtime type.
            if (Component.Translator != null)
            {
                request.Parameters.Add(DataStreamDesigntimeParameterKeys.TranslatorParameterName, CreateSampleTranslator(Component.Translator.GetType()));
            }

			var layoutTask = service.GetVisualDesignerDashboardLayoutAsync(DataStream.Id.ToString("N"), request);
			string content = null;
			// Reading Result blocks rendering until the service call completes; the reader
			// consumes the whole stream and disposes it.
			using (var reader = new StreamReader(layoutTask.Result))
			{
				content = reader.ReadToEnd();
			}

			return content;
		}

        private void RegisterStyleSheet(string name, string virtualPath)
        {
            string fingerprintVirtualPath = UrlUtility.GetFingerprint(virtualPath);
            // Use Header if possible
            if (Page.Header != null)
            {
                var cssLink = new HtmlLink()
                {
                    ID = name,
                    Href = fingerprintVirtualPath
                };
                cssLink.Attributes["rel"] = "stylesheet";
                cssLink.Attributes["type"] = "text/css";

                Page.Header.Controls.Add(cssLink);
			}
			else
			{
				// With no page header, the link tag is registered as a client script block keyed
				// by name and written as-is, because addScriptTags is false.
				string styleElement = string.Concat("<link href=\"", fingerprintVirtualPath, "\" type=\"text/css\" rel=\"stylesheet\" />");
				ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), name, styleElement, false);
			}
		}

		private static string CreateSampleData()
		{
			// The verbatim string keeps its indentation and line breaks, which JSON parsing
			// ignores; only the id value is computed. Each row has a numeric fldId and string
			// values in fldData through fldData4.
			return @"[{
	                    ""id"": """ + Guid.Empty.ToString() + @""",
	                    ""status"": 200,
	                    ""data"": [{
		                    ""fldId"": 1,
		                    ""fldLabel"": ""A"",
                            ""fldData"": ""25"",
                            ""fldData1"": ""3"",
                            ""fldData2"": ""6"",
                            ""fldData3"": ""9"",
                            ""fldData4"": ""12""   
	                    },
	                    {
		                    ""fldId"": 2,
		                    ""fldLabel"": ""B"",
                            ""fldData"": ""1"",
                            ""fldData1"": ""4"",
                            ""fldData2"": ""7"",
                            ""fldData3"": ""30"",
                            ""fldData4"": ""13""   
	                    },
	                    {
		                    ""fldId"": 3,
		                    ""fldLabel"": ""C"",
                            ""fldData"": ""2"",
                            ""fldData1"": ""5"",
                            ""fldData2"": ""8"",
                            ""fldData3"": ""3"",
                            ""fldData4"": ""14""   

	                    },
                        {
		                    ""fldId"": 4,
		                    ""fldLabel"": ""D"",
                            ""fldData"": ""20"",
                            ""fldData1"": ""25"",
                            ""fldData2"": ""15"",
                            ""fldData3"": ""1"",
                            ""fldData4"": ""13""   

	                    },
                        {
		                    ""fldId"": 5,
		                    ""fldLabel"": ""E"",
                            ""fldData"": ""21"",
                            ""fldData1"": ""31"",
                            ""fldData2"": ""32"",
                            ""fldData3"": ""42"",
                            ""fldData4"": ""43""   

	                    }],
	                    ""executionStart"": ""2017-03-12T13:09:31.611757+02:00"",
	                    ""executionEnd"": ""2017-03-12T13:09:31.6197631+02:00""
                    }]";
		}
		
		private static string CreateSampleTranslator(Type translatorType)
		{
			// Tests run in this order, and IsAssignableFrom also matches subclasses, so a type
			// derived from ScalarTranslator gets the scalar options. A type matching none of the
			// three yields an empty string.
			if (typeof(ScalarTranslator).IsAssignableFrom(translatorType))
				return scalarTranslator;
			if (typeof(TableToLabelValueDataTranslator).IsAssignableFrom(translatorType))
				return tableToLabelValueDataTranslator;
			if (typeof(TableToMultiSeriesTranslator).IsAssignableFrom(translatorType))
				return multiSeriestranslator;
			
			return string.Empty;
		}

		private static string CreateMultiSeriesTranslator()
		{
			// Serialises to an object with id "tableToMultiSeriesTranslator" and options holding
			// categories and dataset. JToken.ToString writes it indented.
			var categories = new JArray(new JObject(new JProperty("categoryProperty", "fldCategory")));

			// Five series, one per sample value column from fldData to fldData4; the first is
			// drawn as a line and the other four as columns.
			var dataSet = new JArray(
					new JObject(new JProperty("seriesName", "fldSeries"), new JProperty("valueProperty", "fldData"), new JProperty("renderAs", "line")),
					new JObject(new JProperty("seriesName", "fldSeries1"), new JProperty("valueProperty", "fldData1"), new JProperty("renderAs", "column")),
					new JObject(new JProperty("seriesName", "fldSeries2"), new JProperty("valueProperty", "fldData2"), new JProperty("renderAs", "column")),
					new JObject(new JProperty("seriesName", "fldSeries3"), new JProperty("valueProperty", "fldData3"), new JProperty("renderAs", "column")),
					new JObject(new JProperty("seriesName", "fldSeries4"), new JProperty("valueProperty", "fldData4"), new JProperty("renderAs", "column"))
				);

			return new JObject(new JProperty("id", "tableToMultiSeriesTranslator"),
							new JProperty("options", new JObject(
												  new JProperty("categories", categories),
												  new JProperty("dataset", dataSet))
							)).ToString();
		}
	}
}
