using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Analytics
{
	/// <summary>The chart kinds a chart visual draws.</summary>
	public enum ChartType
	{
		Column,
		Bars,
		Line,
		Area,
		Shape
	}

	/// <summary>A visual of a dashboard: a chart, a gauge or a table over the dashboard's data.</summary>
	[Serializable]
	public abstract class Visual : DashboardElement
	{
		protected Visual()
		{
			Id = Guid.NewGuid();
		}

		public Guid Id
		{
			get { return Get<Guid>("Id"); }
			set { Set("Id", value); }
		}

		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set("Name", value); }
		}

		/// <summary>Where a click on the visual leads.</summary>
		public string DrillDown
		{
			get { return Get<string>("DrillDown"); }
			set { Set("DrillDown", value); }
		}

		/// <summary>The dashboard's filters the visual's data passes.</summary>
		public FilterReferenceCollection Filters
		{
			get { return GetOrCreate<FilterReferenceCollection>("Filters"); }
		}
	}

	/// <summary>A value of a visual: a column and how its values are aggregated (Count, Sum, Average).</summary>
	[Serializable]
	public class ChartDataField : DashboardElement
	{
		public DataColumnReference DataColumnReference
		{
			get { return Get<DataColumnReference>("DataColumnReference"); }
			set { Set("DataColumnReference", value); }
		}

		public string Aggregate
		{
			get { return Get<string>("Aggregate"); }
			set { Set("Aggregate", value); }
		}
	}

	/// <summary>A category (or detail) of a visual: a column and the format of its labels ("-1": none).</summary>
	[Serializable]
	public class ChartCategoryField : DashboardElement
	{
		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set("Name", value); }
		}

		public DataColumnReference DataColumnReference
		{
			get { return Get<DataColumnReference>("DataColumnReference"); }
			set { Set("DataColumnReference", value); }
		}

		public string DataExpression
		{
			get { return Get<string>("DataExpression"); }
			set { Set("DataExpression", value); }
		}

		public string LabelExpression
		{
			get { return Get<string>("LabelExpression"); }
			set { Set("LabelExpression", value); }
		}
	}

	/// <summary>A gauge: one aggregated value shown against a KPI's ranges.</summary>
	[Serializable]
	public class GaugeVisual : Visual
	{
		public ChartDataField ChartDataField
		{
			get { return GetOrCreate<ChartDataField>("ChartDataField"); }
			set { Set("ChartDataField", value); }
		}

		public KpiReference Kpi
		{
			get { return Get<KpiReference>("Kpi"); }
			set { Set("Kpi", value); }
		}

		public string FrameShape
		{
			get { return Get<string>("FrameShape"); }
			set { Set("FrameShape", value); }
		}

		public int StartAngle
		{
			get { return Get<int>("StartAngle"); }
			set { Set("StartAngle", value); }
		}

		public int SweepAngle
		{
			get { return Get<int>("SweepAngle"); }
			set { Set("SweepAngle", value); }
		}

		public int Radius
		{
			get { return Get<int>("Radius"); }
			set { Set("Radius", value); }
		}

		public int PivotX
		{
			get { return Get<int>("PivotX"); }
			set { Set("PivotX", value); }
		}

		public int PivotY
		{
			get { return Get<int>("PivotY"); }
			set { Set("PivotY", value); }
		}
	}

	/// <summary>A table of the dashboard's rows: its detail columns, coloured by a KPI.</summary>
	[Serializable]
	public class TabularVisual : Visual
	{
		public ChartCategoryFieldCollection Details
		{
			get { return GetOrCreate<ChartCategoryFieldCollection>("Details"); }
		}

		public KpiReference Kpi
		{
			get { return Get<KpiReference>("Kpi"); }
			set { Set("Kpi", value); }
		}
	}
}
