/*
 * Runs a workflow engine configured with the monitoring service and an in-memory monitoring data
 * provider, and checks how charts and dashboard filters are saved and read back. Charts are
 * created on a list taken from the service, carry a status that changes as they are edited, and
 * are written by UpdateCharts. A second list built directly on the engine then reads them again,
 * the way the chart control does. The provider keeps the stored rows as XML elements in a static
 * collection that the tests inspect.
 */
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
		/// <summary>
		/// Saves the chart "Open tasks" (bars from the procedure spCharts_OpenTasks, its parameter @days 7) through the
		/// monitoring service; returns its id.
		/// </summary>
		static Guid SaveOpenTasksChart(IWorkflowEngine engine)
		{
			IMonitoringService monitoring = engine.GetServiceWithCheck<IMonitoringService>();
			ChartList charts = monitoring.GetCharts();
			// Create adds the chart to the list, so the UpdateCharts call below writes it.
			Chart chart = charts.Create();
			chart.TextList.Add("Open tasks", "Tasks not completed", "en-US");
			chart.Type = ChartType.Bars;
			chart.SpName = "spCharts_OpenTasks";
			// The parameter is stored with type int and default value 7.
			chart.SPParameters.Add("@days", "int", "7", 0, string.Empty, "@days", true, new CaptionParameterList());
			monitoring.UpdateCharts(charts);
			return chart.Id;
		}

		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// Charts are persisted by the in-memory provider named in the persistence section.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Monitoring.MonitoringService, SelleZo.Sequence.Monitoring\" /></services>"
				+ "<persistence><database connectionString=\"none\" /><providers><add type=\"" + typeof(SystemDatabase.MemoryMonitoringDataProvider).AssemblyQualifiedName + "\" /></providers></persistence>"
				+ "</sequence.engine>");
		}

		[Fact]
		public void AChartSavedThroughTheMonitoringServiceIsReadBackByIdWithItsProcedure()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				Guid chartId = SaveOpenTasksChart(engine);

				// The chart control's way: a list on the engine, the chart by id, then its data.
				Chart chart = new ChartList(engine)[chartId.ToString()];
				// The title was added only for en-US, yet asking for de-DE finds it, so the text
				// list falls back to a text it has.
				Assert.Equal("Open tasks", chart.TextList["de-DE"].Title);
				Assert.Equal("spCharts_OpenTasks", chart.SpName);
				// Parameter lookup ignores case: @DAYS finds the parameter added as @days.
				Assert.Equal("7", chart.SPParameters["@DAYS"].DefaultValue);
			});
		}

		[Fact]
		public void UpdatingChartsWritesOnlyTheChangedOnesAndTakesThemAsSaved()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				Guid openTasks = SaveOpenTasksChart(engine);
				IMonitoringService monitoring = engine.GetServiceWithCheck<IMonitoringService>();
				ChartList charts = monitoring.GetCharts();
				Chart added = charts.Create();
				added.TextList.Add("Late tasks", null, "en-US");
				monitoring.UpdateCharts(charts);

				// The stored rows: the chart added as added, the one not changed as it was first written.
				Func<Guid, XElement> row = id => SystemDatabase.MemoryMonitoringDataProvider.Charts.Single(c => c.Element("Id").Value == id.ToString());
				Assert.Equal("Added", row(added.Id).Element("Status").Value);
				Assert.Equal("Added", row(openTasks).Element("Status").Value);

				charts[openTasks].Type = ChartType.Pie;
				// After UpdateCharts the added chart counts as Original, while changing a property
				// of another chart marks that one Updated.
				Assert.Equal(ItemStatus.Original, added.Status);
				Assert.Equal(ItemStatus.Updated, charts[openTasks].Status);
				monitoring.UpdateCharts(charts);
				// Only the changed chart is rewritten: its status becomes Updated and its type
				// column holds the enum's number.
				Assert.Equal(new[] { "Updated", ((int)ChartType.Pie).ToString() }, new[] { row(openTasks).Element("Status").Value, row(openTasks).Element("Type").Value });
				// The unchanged chart's row is not written again, so it keeps its first status.
				Assert.Equal("Added", row(added.Id).Element("Status").Value);
			});
		}

		[Fact]
		public void AParameterAddedByItsDbTypeIsSavedWithItsChart()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				IMonitoringService monitoring = engine.GetServiceWithCheck<IMonitoringService>();
				ChartList charts = monitoring.GetCharts();
				Chart chart = charts.Create();
				chart.TextList.Add("Open tasks", "Tasks not completed", "en-US");
				chart.SpName = "spCharts_OpenTasks";
				// The DbType overload stores the type under the enum's name, read back as Int32.
				chart.SPParameters.Add("@days", DbType.Int32, 7);
				monitoring.UpdateCharts(charts);

				Assert.Equal("Int32", new ChartList(engine)[chart.Id.ToString()].SPParameters["@days"].Type);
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
				// The names differ only in case, yet still clash.
				other.Name = "REGIONS";
				// The refusal is a plain Exception whose message repeats the clashing name.
				var refused = Assert.Throws<Exception>(() => design.UpdateDashboardFilter(other));
				Assert.Contains("REGIONS", refused.Message);

				// Saving a filter again under its own name is allowed.
				design.UpdateDashboardFilter(regions);
				// The service returns the same object it was given, not a copy read from storage.
				Assert.Same(regions, engine.GetServiceWithCheck<IMonitoringService>().GetDashboardFilter(regions.Id));
			});
		}
	}
}
