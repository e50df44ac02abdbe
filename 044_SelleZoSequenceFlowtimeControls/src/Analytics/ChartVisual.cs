using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Analytics.Visualization;

namespace SelleZo.Sequence.Analytics
{
	/// <summary>
	/// A chart of a dashboard: its series (aggregated columns) drawn over its categories (grouping
	/// columns), the top N categories only when TopN is set.
	/// </summary>
	[Serializable]
	public class ChartVisual : Visual
	{
		public enum LegendPositions
		{
			Right,
			Left,
			Top,
			Bottom
		}

		public ChartType ChartType
		{
			get { return Get<ChartType>("ChartType", ChartType.Column); }
			set { Set("ChartType", value); }
		}

		public ChartDataFieldCollection SeriesGroups
		{
			get { return GetOrCreate<ChartDataFieldCollection>("SeriesGroups"); }
		}

		public ChartCategoryFieldCollection CategoryGroups
		{
			get { return GetOrCreate<ChartCategoryFieldCollection>("CategoryGroups"); }
		}

		public int? TopN
		{
			get { return Get<int?>("TopN"); }
			set { Set("TopN", value); }
		}

		public string Palette
		{
			get { return Get<string>("Palette"); }
			set { Set("Palette", value); }
		}

		public bool ShowDataLables
		{
			get { return Get<bool>("ShowDataLables"); }
			set { Set("ShowDataLables", value); }
		}

		public LegendPositions LegendPosition
		{
			get { return Get<LegendPositions>("LegendPosition"); }
			set { Set("LegendPosition", value); }
		}

		public ChartVisualizaion Visualization
		{
			get { return GetOrCreate<ChartVisualizaion>("Visualization", () => new ChartVisualizaion { SubType = "Plain" }); }
			set { Set("Visualization", value); }
		}

		/// <summary>
		/// Evaluates the chart over the dashboard's rows (one table column per data column, named by
		/// its DataField): the rows that pass the visual's filters are grouped by the category
		/// columns, and each series aggregates its column over a group. With TopN, only the N
		/// categories with the largest first-series value are kept.
		/// </summary>
		public IList<ChartSeries> Evaluate(DataTable rows)
		{
			Dashboard dashboard = Dashboard;
			if (dashboard == null)
			{
				throw new InvalidOperationException("The chart is not on a dashboard.");
			}

			var filters = Filters.Select(r => dashboard.Filters.Single(f => f.Id == r.ToId)).ToList();
			var passed = rows.Rows.Cast<DataRow>().Where(row => filters.All(f => f.Matches(row))).ToList();

			var groups = passed.GroupBy(row => string.Join(", ", CategoryGroups.Select(c => FormatLabel(c, row)).ToArray())).ToList();
			if (TopN.HasValue && SeriesGroups.Count > 0)
			{
				ChartDataField first = SeriesGroups[0];
				groups = groups.OrderByDescending(g => Aggregate(first, g)).Take(TopN.Value).ToList();
			}

			var result = new List<ChartSeries>();
			foreach (ChartDataField field in SeriesGroups)
			{
				var series = new ChartSeries(field.Aggregate + " of " + field.DataColumnReference.DataColumn.Name);
				foreach (var group in groups)
				{
					series.Points.Add(new ChartPoint(group.Key, Aggregate(field, group)));
				}
				result.Add(series);
			}
			return result;
		}

		private static double Aggregate(ChartDataField field, IEnumerable<DataRow> rows)
		{
			string dataField = field.DataColumnReference.DataColumn.DataField;
			var values = rows.Select(r => r[dataField]).Where(v => v != null && v != DBNull.Value).ToList();
			switch (field.Aggregate)
			{
				case "Sum":
					return values.Sum(v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
				case "Average":
					return values.Count == 0 ? 0 : values.Average(v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
				default:
					return values.Count;
			}
		}

		/// <summary>The label of a row's category value in the category's format ("-1" or empty: as it is).</summary>
		private static string FormatLabel(ChartCategoryField category, DataRow row)
		{
			object value = row[category.DataColumnReference.DataColumn.DataField];
			if (value == null || value == DBNull.Value)
			{
				return string.Empty;
			}

			switch (category.LabelExpression)
			{
				case "Uppercase": return value.ToString().ToUpperInvariant();
				case "Lowercase": return value.ToString().ToLowerInvariant();
				case "Day": return Convert.ToDateTime(value, CultureInfo.InvariantCulture).Day.ToString(CultureInfo.InvariantCulture);
				case "Month": return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("MMMM", CultureInfo.InvariantCulture);
				case "Year": return Convert.ToDateTime(value, CultureInfo.InvariantCulture).Year.ToString(CultureInfo.InvariantCulture);
				case "MMM-YY": return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("MMM-yy", CultureInfo.InvariantCulture);
				case "MM-DD-YYYY": return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);
				case "DD-MM-YYYY": return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
				case "DD-MMM-YY": return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("dd-MMM-yy", CultureInfo.InvariantCulture);
				case "Percent": return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("P", CultureInfo.InvariantCulture);
				case "Currency": return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("C", CultureInfo.InvariantCulture);
				case "Whole Number": return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("N0", CultureInfo.InvariantCulture);
				case "Decimal": return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("N2", CultureInfo.InvariantCulture);
				default: return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}

	/// <summary>One series of an evaluated chart: a value per category.</summary>
	public class ChartSeries
	{
		public ChartSeries(string name)
		{
			Name = name;
			Points = new List<ChartPoint>();
		}

		public string Name { get; private set; }

		public IList<ChartPoint> Points { get; private set; }
	}

	/// <summary>A point of a series: a category and its value.</summary>
	public class ChartPoint
	{
		public ChartPoint(string category, double value)
		{
			Category = category;
			Value = value;
		}

		public string Category { get; private set; }

		public double Value { get; private set; }
	}
}
