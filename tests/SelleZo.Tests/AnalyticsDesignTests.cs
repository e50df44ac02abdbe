/*
 * Drives the dashboard designer's visuals and filters editors against one page double and checks
 * what they leave in the dashboard. EditorPages stands in for both editor pages and the UI
 * service, and hands out one shared dashboard state and observer. It records every message shown,
 * so a test can assert on refusals. One test builds a chart and a filter as a user would and
 * evaluates the chart over a table, and the other checks that a filter in use cannot be deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Analytics.Design;
using SelleZo.Sequence.Design.Web;
using Xunit;
using DataColumn = SelleZo.Sequence.Analytics.DataColumn;

namespace SelleZo.Tests
{
	public class AnalyticsDesignTests
	{
		/// <summary>
		/// The dashboard editor's pages as the designer's editors see them: the dashboard state and
		/// its observer as services, the lists of visuals and filters, the messages shown.
		/// </summary>
		sealed class EditorPages : IVisualsEditorForm, IFiltersEditorForm, IUIService
		{
			readonly IDashboardState state;
			readonly IDashboardObserver observer;
			public readonly List<string> Messages = new List<string>();

			public EditorPages(Dashboard dashboard)
			{
				// The state is built around the observer, so both services handed to the editors
				// share it.
				observer = new DashboardObserver();
				state = new DashboardState(observer) { Dashboard = dashboard };
			}

			public Dashboard Dashboard { get { return state.Dashboard; } }

			/// <summary>
			/// The editors find the state, the observer and the UI through GetService, and any
			/// other type gives null.
			/// </summary>
			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IDashboardState)) return state;
				if (serviceType == typeof(IDashboardObserver)) return observer;
				if (serviceType == typeof(IUIService)) return this;
				return null;
			}

			public IList<Guid> VisualIds { get { return Dashboard.Visuals.Select(v => v.Id).ToList(); } }
			public IList<Guid> FiltersId { get { return Dashboard.Filters.Select(f => f.Id).ToList(); } }
			/// <summary>
			/// Selection and rebinding do nothing here, because the tests read the dashboard
			/// directly.
			/// </summary>
			public void SelectVisual(Guid selectedVisualId) { }
			public void Rebind() { }
			public void RebindFiltersGrid() { }
			public void SelectFilter(Guid filterId) { }

			/// <summary>
			/// Every message and error ends up in Messages. For an exception given together with a
			/// message, only the message is kept.
			/// </summary>
			public void ShowMessage(string message) { Messages.Add(message); }
			public void ShowError(string message) { Messages.Add(message); }
			public void ShowError(Exception ex) { Messages.Add(ex.Message); }
			public void ShowError(Exception ex, string message) { Messages.Add(message); }
			public void RedirectToAccessDeniedPage() { }
		}

		static Dashboard OrdersDashboard()
		{
			var dashboard = new Dashboard { Name = "Orders" };
			dashboard.DataView.Columns.Add(new DataColumn { Name = "Region", Type = DbType.String, Visible = true });
			dashboard.DataView.Columns.Add(new DataColumn { Name = "Amount", Type = DbType.Decimal, Visible = true });
			dashboard.DataView.Columns.Add(new DataColumn { Name = "Status", Type = DbType.String, Visible = true });
			return dashboard;
		}

		static DataColumn Column(Dashboard dashboard, string name)
		{
			return dashboard.DataView.Columns.Single(c => c.Name == name);
		}

		[Fact]
		public void ChartBuiltInTheDesignerEvaluatesOverRows()
		{
			var dashboard = OrdersDashboard();
			var pages = new EditorPages(dashboard);

			// The visuals page adds a chart (Count of the first column by the first column); the chart
			// form then picks Sum of Amount, upper-case region labels and the top 2 regions.
			Guid chartId = new VisualsEditor(pages).AddVisual("AddNewChartVisual");
			var chart = (ChartVisual)dashboard.Visuals.Single(v => v.Id == chartId);
			// The first visual added gets the name Visual1.
			Assert.Equal("Visual1", chart.Name);
			chart.SeriesGroups[0].DataColumnReference = new DataColumnReference(Column(dashboard, "Amount").Id);
			chart.SeriesGroups[0].Aggregate = "Sum";
			chart.CategoryGroups[0].LabelExpression = "Uppercase";
			chart.TopN = 2;

			// The filters page adds a filter; its conditions editor stores the condition; the chart
			// applies the filter.
			Guid filterId = new FiltersEditor(pages).AddFilter();
			// This condition drops the rows whose Status is Cancelled.
			dashboard.Filters.Single(f => f.Id == filterId).Conditions.Add(new Condition
			{
				Operator = ComparisonOperator.NotIn,
				Value = "Cancelled",
				DataColumnReference = new DataColumnReference(Column(dashboard, "Status").Id)
			});
			chart.Filters.Add(new FilterReference(filterId));

			var rows = new DataTable();
			rows.Columns.Add("Region", typeof(string));
			rows.Columns.Add("Amount", typeof(decimal));
			rows.Columns.Add("Status", typeof(string));
			rows.Rows.Add("north", 10m, "Open");
			rows.Rows.Add("south", 5m, "Open");
			rows.Rows.Add("north", 7m, "Closed");
			rows.Rows.Add("east", 100m, "Cancelled");
			rows.Rows.Add("east", 1m, "Open");
			rows.Rows.Add("south", 8m, "Closed");
			rows.Rows.Add("west", 3m, "Open");

			// The filter drops east 100 (Cancelled), leaving sums per region of north 10+7=17,
			// south 5+8=13, west 3 and east 1. TopN 2 keeps the two largest, and Uppercase turns
			// their labels into NORTH and SOUTH.
			var series = chart.Evaluate(rows).Single();

			Assert.Equal("Sum of Amount", series.Name);
			Assert.Equal(new[] { "NORTH:17", "SOUTH:13" }, series.Points.Select(p => p.Category + ":" + p.Value).ToArray());
		}

		[Fact]
		public void FilterAVisualAppliesCannotBeDeleted()
		{
			var dashboard = OrdersDashboard();
			var pages = new EditorPages(dashboard);
			var filters = new FiltersEditor(pages);
			Guid filterId = filters.AddFilter();
			Guid chartId = new VisualsEditor(pages).AddVisual("AddNewChartVisual");
			var chart = (ChartVisual)dashboard.Visuals.Single(v => v.Id == chartId);
			chart.Filters.Add(new FilterReference(filterId));

			// The chart still refers to the filter, so the delete leaves it in place and shows
			// exactly one message.
			filters.DeleteFilter(filterId, filterId);

			Assert.Equal(new[] { filterId }, dashboard.Filters.Select(f => f.Id).ToArray());
			Assert.StartsWith("Cannot remove filter", pages.Messages.Single());

			// Once the chart's only reference is gone, the same call removes the filter.
			chart.Filters.Remove(chart.Filters.Single());
			filters.DeleteFilter(filterId, filterId);

			Assert.Empty(dashboard.Filters);
		}
	}
}
