using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Monitoring.Providers;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	public class MonitoringTests
	{
		static readonly Guid OpenTasksChartId = new Guid("5d0c1f6e-8a43-4c0e-9f0d-2b1a7f3e6c11");

		/// <summary>
		/// The monitoring store of the tests: one stored chart, the charts written since as their
		/// XML rows, stored procedures that answer with the parameters they were given, palettes, and
		/// the chart and filter updates it receives.
		/// </summary>
		internal sealed class StoreMonitoringProvider : IMonitoringDataProvider
		{
			public static StoreMonitoringProvider Current;
			public readonly List<string> ChartUpdates = new List<string>();
			public readonly Dictionary<Guid, DashboardFilter> Filters = new Dictionary<Guid, DashboardFilter>();
			readonly Dictionary<Guid, XElement> charts = new Dictionary<Guid, XElement>();
			readonly Dictionary<Guid, Palette> palettes = new Dictionary<Guid, Palette>();

			public void Initialize(NameValueCollection config) { Current = this; }

			public void GetCharts(ChartList chartList)
			{
				if (!charts.ContainsKey(OpenTasksChartId))
				{
					Chart chart = chartList.NewLoadedChart(OpenTasksChartId);
					chart.TextList.Add("Open tasks", "Tasks not completed", "en-US");
					chart.Type = ChartType.Bars;
					chart.SpName = "spCharts_OpenTasks";
					chart.SPParameters.Add("@days", "int", "7", 0, string.Empty, "@days", true, new CaptionParameterList());
					chartList.Load(chart);
				}
				if (charts.Count > 0)
				{
					var rows = new DataSet();
					rows.ReadXml(new XDocument(new XElement("Charts", charts.Values)).CreateReader());
					chartList.LoadCharts(rows.Tables["Chart"].CreateDataReader());
				}
			}

			public void UpdateCharts(string chartList, DateTime updateDate)
			{
				ChartUpdates.Add(chartList);
				foreach (XElement chart in XDocument.Parse(chartList).Root.Elements("Chart"))
				{
					if (chart.Element("Status").Value == "Deleted")
						charts.Remove(new Guid(chart.Element("Id").Value));
					else
						charts[new Guid(chart.Element("Id").Value)] = chart;
				}
			}

			public IEnumerable<Palette> GetPalettes() { return palettes.Values.ToList(); }
			public Palette GetPalette(Guid paletteId) { Palette p; return palettes.TryGetValue(paletteId, out p) ? new Palette(p.Id, p.Name, p.Description, p.ColorList) : null; }
			public void AddPalette(Palette palette) { palettes.Add(palette.Id, new Palette(palette.Id, palette.Name, palette.Description, palette.ColorList)); }
			public void UpdatePalette(Palette palette) { palettes[palette.Id] = new Palette(palette.Id, palette.Name, palette.Description, palette.ColorList); }

			// The data a procedure gives: one set named after it, with a value for each parameter.
			public XmlDocument CalculateDataBySP(string spName, ParameterList parameterList, string dateFormat)
			{
				var doc = new XmlDocument();
				doc.LoadXml(new XElement("graph", new XElement("set", new XAttribute("name", spName),
					parameterList.Select(p => new XElement("value", new XAttribute("parameter", p.Name), p.DefaultValue)))).ToString());
				return doc;
			}


			public IEnumerable<DashboardFilter> GetDashboardFilters() { return Filters.Values.ToList(); }
			public DashboardFilter GetDashboardFilter(Guid filterId) { DashboardFilter f; return Filters.TryGetValue(filterId, out f) ? f : null; }
			public void UpdateDashboardFilter(DashboardFilter filter) { Filters[filter.Id] = filter; }

			static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }
			public XmlDocument CalculateDataByStatistic(double value, Guid indicatorId) { throw NotUsed(); }
			public XmlDocument GetDataStructureBySP(string spName, ParameterList parameterList, string dateFormat) { throw NotUsed(); }
			public void GetTabs(TabList tabsList) { throw NotUsed(); }
			public IDataReader ReturnDataTable(string tableName) { throw NotUsed(); }
			public IEnumerable<int> GetChartTypes(int sourceType) { throw NotUsed(); }
			public IndicatorCollection GetIndicators() { throw NotUsed(); }
			public void DeletePalette(Palette palette) { throw NotUsed(); }
			public void DeleteDashboardFilter(Guid filterId) { throw NotUsed(); }
		}

		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Monitoring.MonitoringService, SelleZo.Sequence.Monitoring\" /></services>"
				+ "<persistence><database connectionString=\"none\" /><providers><add type=\"" + typeof(StoreMonitoringProvider).AssemblyQualifiedName + "\" /></providers></persistence>"
				+ "</sequence.engine>");
		}

		[Fact]
		public void AChartsDataComesFromItsStoredProcedureThroughTheMonitoringService()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				// The chart control's way: a list on the engine, the chart by id, then its data.
				Chart chart = new ChartList(engine)[OpenTasksChartId.ToString()];
				Assert.Equal("Open tasks", chart.TextList["de-DE"].Title);
				chart.SPParameters["@DAYS"].DefaultValue = "30";

				XmlElement set = (XmlElement)chart.Data.SelectSingleNode("/graph/set");
				Assert.Equal("spCharts_OpenTasks", set.GetAttribute("name"));
				Assert.Equal("30", set.SelectSingleNode("value[@parameter='@days']").InnerText);
			});
		}

		[Fact]
		public void UpdatingChartsWritesOnlyTheChangedOnesAndTakesThemAsSaved()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				IMonitoringService monitoring = engine.GetServiceWithCheck<IMonitoringService>();
				ChartList charts = monitoring.GetCharts();
				Chart added = charts.Create();
				added.TextList.Add("Late tasks", null, "en-US");
				monitoring.UpdateCharts(charts);

				XDocument written = XDocument.Parse(Assert.Single(StoreMonitoringProvider.Current.ChartUpdates));
				XElement row = Assert.Single(written.Root.Elements("Chart"));
				Assert.Equal(added.Id.ToString(), row.Element("Id").Value);
				Assert.Equal("Added", row.Element("Status").Value);

				charts[OpenTasksChartId].Type = ChartType.Pie;
				Assert.Equal(ItemStatus.Original, added.Status);
				Assert.Equal(ItemStatus.Updated, charts[OpenTasksChartId].Status);
				monitoring.UpdateCharts(charts);
				row = Assert.Single(XDocument.Parse(StoreMonitoringProvider.Current.ChartUpdates[1]).Root.Elements("Chart"));
				Assert.Equal(((int)ChartType.Pie).ToString(), row.Element("Type").Value);
			});
		}

		[Fact]
		public void ADashboardFilterNameMayBeUsedOnce()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				IMonitoringDesignService design = engine.GetServiceWithCheck<IMonitoringDesignService>();
				DashboardFilter regions = design.CreateDashboardFilter();
				regions.Name = "Regions";
				design.UpdateDashboardFilter(regions);

				DashboardFilter other = design.CreateDashboardFilter();
				other.Name = "REGIONS";
				var refused = Assert.Throws<Exception>(() => design.UpdateDashboardFilter(other));
				Assert.Contains("REGIONS", refused.Message);

				// Saving a filter again under its own name is allowed.
				design.UpdateDashboardFilter(regions);
				Assert.Same(regions, engine.GetServiceWithCheck<IMonitoringService>().GetDashboardFilter(regions.Id));
			});
		}
	}
}
