/*
 * Concrete designers give each chart type its limits by overriding only what differs from the base
 * defaults of one series, one category and no show-top. Column, Bars and Area allow two categories
 * and one series, and Line allows two categories. Shape alone allows show-top and keeps the single
 * series and category.
 */
using SelleZo.Sequence.Analytics.Design;

namespace SelleZo.Sequence.Analytics.Design
{
	sealed class ColumnChartWebDesigner : ChartVisualEditor
	{
		internal override int MaximumNumberOfCategories { get { return 2; } }
		
		internal override int MaximumNumberOfSeries { get { return 1; } }

		internal override string Name { get { return "Column"; } }
	}
	
	sealed class BarsChartWebDesigner : ChartVisualEditor
	{
		internal override int MaximumNumberOfCategories { get { return 2; } }
		
		internal override int MaximumNumberOfSeries { get { return 1; } }

		internal override string Name { get { return "Bars"; } }
	}
	
	sealed class ShapeChartWebDesigner : ChartVisualEditor
	{
		internal override bool AllowShowTop { get { return true; } }

		internal override string Name { get { return "Shape"; } }
	}
	
	sealed class LineChartWebDesigner : ChartVisualEditor
	{
		internal override int MaximumNumberOfCategories { get { return 2; } }

		internal override string Name { get { return "Line"; } }
	}
	
	sealed class AreaChartWebDesigner : ChartVisualEditor
	{
		internal override int MaximumNumberOfCategories { get { return 2; } }
		
		internal override int MaximumNumberOfSeries { get { return 1; } }

		internal override string Name { get { return "Area"; } }
	}
}
