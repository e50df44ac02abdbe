/*
 * Static lookup tables for a chart editor. The tables are one designer per chart type reporting
 * that type's limits, the palette names, and per-type lists of subtype variants.
 * ApplyChartTypeConstraints reads the designer for the form's current chart type and switches off
 * form controls once a limit is reached. CanChangeToChartType measures a target type's limits
 * against the form's current content. All tables are static and built once at type initialization,
 * so every caller sees the same instances.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Analytics.Design;

namespace SelleZo.Sequence.Analytics.Design
{
	abstract class ChartVisualEditor
	{
		#region Private Fields
		
		/// <summary>
		/// Keyed by chart type with five entries; a ChartType with no entry makes the lookups in
		/// ApplyChartTypeConstraints and CanChangeToChartType throw KeyNotFoundException.
		/// </summary>
		private static IDictionary<ChartType, ChartVisualEditor> designers = CreateDesigners();
		private static readonly string[] palettes = new string[] { "Default", "EarthTones", "Excel", "GrayScale", "Light", "Pastel", "SemiTransparent", "Berry", "Chocolate", "Fire", "SeaGreen", "BrightPastel", "Sequence" };
		/// <summary>
		/// Variant lists per chart type; fields left unset in an entry keep their defaults (false
		/// flags, null strings).
		/// </summary>
		private static IDictionary<ChartType, List<ChartSubTypeOptions>> chartVisualizationOptions = CreateChartVisualizationOptions();

		#endregion

		#region Public Static Properties

		/// <summary>
		/// Each designer returns its chart type's name as a fixed string.
		/// </summary>
		internal abstract string Name { get; }
		/// <summary>
		/// Builds the variant table; list order is the order callers enumerate variants in, and
		/// offsets pair with each variant, e.g. Column's 3D "Stacked" sits at X -176px, Y 0px.
		/// </summary>
		private static IDictionary<ChartType, List<ChartSubTypeOptions>> CreateChartVisualizationOptions()
		{
			var data = new Dictionary<ChartType, List<ChartSubTypeOptions>>() 
			{
				{ 
					ChartType.Column, new List<ChartSubTypeOptions>()
					{
						new ChartSubTypeOptions() { SubType = "Plain", BackgroundPositionX = "0px", BackgroundPositionY = "0px" },
						new ChartSubTypeOptions() { SubType = "Stacked", BackgroundPositionX = "-44px", BackgroundPositionY = "0px" },
						new ChartSubTypeOptions() { SubType = "PercentStacked", BackgroundPositionX = "-88px", BackgroundPositionY = "0px" },
						new ChartSubTypeOptions() { SubType = "Plain", Is3D = true, BackgroundPositionX = "0px", BackgroundPositionY = "-46px" },
						new ChartSubTypeOptions() { SubType = "Stacked", Is3D = true, BackgroundPositionY = "0px", BackgroundPositionX = "-176px" },
						new ChartSubTypeOptions() { SubType = "PercentStacked", Is3D = true, BackgroundPositionX = "-220px", BackgroundPositionY = "0px" },
						new ChartSubTypeOptions() { SubType = "Plain", IsClustered = true, BackgroundPositionX = "-132px", BackgroundPositionY = "0px", Is3D = true },
						new ChartSubTypeOptions() { SubType = "Plain", DrawingStyle = "Cylinder", Is3D = true, BackgroundPositionX = "-176px", BackgroundPositionY = "-46px" },
						new ChartSubTypeOptions() { SubType = "Stacked", Is3D = true, DrawingStyle = "Cylinder", BackgroundPositionX = "-88px", BackgroundPositionY = "-46px" },
						new ChartSubTypeOptions() { SubType = "PercentStacked", Is3D = true, DrawingStyle = "Cylinder", BackgroundPositionX = "-132px", BackgroundPositionY = "-46px" },
						new ChartSubTypeOptions() { SubType = "Plain", Is3D = true, IsClustered = true, BackgroundPositionX = "-44px", BackgroundPositionY = "-46px", DrawingStyle = "Cylinder" }
					}
				},
				{ 
					ChartType.Bars, new List<ChartSubTypeOptions>()
					{
						new ChartSubTypeOptions() { SubType = "Plain", DrawingStyle = "Cylinder", BackgroundPositionX = "0px", BackgroundPositionY = "-138px" },
						new ChartSubTypeOptions() { SubType = "Stacked", BackgroundPositionX = "-44px", BackgroundPositionY = "-138px" },
						new ChartSubTypeOptions() { SubType = "PercentStacked", BackgroundPositionY = "-138px", BackgroundPositionX = "-88px" },
						new ChartSubTypeOptions() { SubType = "Plain", Is3D = true, IsClustered = true, BackgroundPositionX = "-132px", BackgroundPositionY = "-138px" },
						new ChartSubTypeOptions() { SubType = "Stacked", Is3D = true, BackgroundPositionY = "-138px", BackgroundPositionX = "-176px" },
						new ChartSubTypeOptions() { SubType = "PercentStacked", Is3D = true, BackgroundPositionY = "-138px", BackgroundPositionX = "-220px" },
						new ChartSubTypeOptions() { SubType = "Stacked", Is3D = true, IsClustered = true, DrawingStyle = "Cylinder", BackgroundPositionX = "0px", BackgroundPositionY = "-184px" }
					}
				},
				{ 
					ChartType.Line, new List<ChartSubTypeOptions>()
					{
						new ChartSubTypeOptions() { SubType = "Plain", BackgroundPositionX = "0px", BackgroundPositionY = "-276px" },
						new ChartSubTypeOptions() { SubType = "Smooth", BackgroundPositionY = "-276px", BackgroundPositionX = "-44px" },
						new ChartSubTypeOptions() { SubType = "Stepped", BackgroundPositionY = "-276px", BackgroundPositionX = "-88px" },
						new ChartSubTypeOptions() { SubType = "Plain", Is3D = true, BackgroundPositionY = "-276px", BackgroundPositionX = "-132px" },
						new ChartSubTypeOptions() { SubType = "Plain", Markers = "Auto", BackgroundPositionX = "-176px", BackgroundPositionY = "-276px" },
						new ChartSubTypeOptions() { SubType = "Smooth", Markers = "Auto", BackgroundPositionY = "-276px", BackgroundPositionX = "-220px" }
					}
				},
				{ 
					ChartType.Area, new List<ChartSubTypeOptions>()
					{
						new ChartSubTypeOptions() { SubType = "Plain", BackgroundPositionX = "0px", BackgroundPositionY = "-322px" },
						new ChartSubTypeOptions() { SubType = "Smooth", BackgroundPositionY = "-322px", BackgroundPositionX = "-44px" },
						new ChartSubTypeOptions() { SubType = "Stacked", BackgroundPositionX = "-88px", BackgroundPositionY = "-322px" },
						new ChartSubTypeOptions() { SubType = "PercentStacked", BackgroundPositionX = "-132px", BackgroundPositionY = "-322px" },
						new ChartSubTypeOptions() { SubType = "Plain", Is3D = true, BackgroundPositionY = "-322px", BackgroundPositionX = "-176px" },
						new ChartSubTypeOptions() { SubType = "Smooth", Is3D = true, BackgroundPositionY = "-322px", BackgroundPositionX = "-220px" },
						new ChartSubTypeOptions() { SubType = "Stacked", Is3D = true, BackgroundPositionY = "-368px", BackgroundPositionX = "0px" },
						new ChartSubTypeOptions() { SubType = "PercentStacked", Is3D = true, BackgroundPositionY = "-368px", BackgroundPositionX = "-44px" }
					}
				},
				{ 
					ChartType.Shape, new List<ChartSubTypeOptions>()
					{
						new ChartSubTypeOptions() { SubType = "Pie", BackgroundPositionX = "0px", BackgroundPositionY = "-230px" },
						new ChartSubTypeOptions() { SubType = "ExplodedPie", BackgroundPositionX = "-88px", BackgroundPositionY = "-230px" },
						new ChartSubTypeOptions() { SubType = "Pie", Is3D = true, BackgroundPositionX = "-44px", BackgroundPositionY = "-230px" },
						new ChartSubTypeOptions() { SubType = "ExplodedPie", Is3D = true, BackgroundPositionX = "-132px", BackgroundPositionY = "-230px" },
						new ChartSubTypeOptions() { SubType = "Doughnut", BackgroundPositionY = "-230px", BackgroundPositionX = "-176px" },
						new ChartSubTypeOptions() { SubType = "ExplodedDoughnut", BackgroundPositionY = "-230px", BackgroundPositionX = "-220px" },
						new ChartSubTypeOptions() { SubType = "Funnel", BackgroundPositionX = "-88px", BackgroundPositionY = "-184px" },
						new ChartSubTypeOptions() { SubType = "Funnel", Is3D = true, BackgroundPositionX = "-132px", BackgroundPositionY = "-184px" },
						new ChartSubTypeOptions() { SubType = "Pyramid", BackgroundPositionY = "-184px", BackgroundPositionX = "-176px" },
						new ChartSubTypeOptions() { SubType = "Pyramid", Is3D = true, BackgroundPositionY = "-184px", BackgroundPositionX = "-220px" }
					}
				}
			};

			return data;
		}

		/// <summary>
		/// Recomputed on each call; Enum.GetNames lists every member of ChartType sorted by
		/// underlying value, independent of which types have a designer.
		/// </summary>
		internal static string[] ChartTypes { get { return Enum.GetNames(typeof(ChartType)); } }
		
		/// <summary>
		/// Returns the same array instance each time, so writing into it changes it for every
		/// caller.
		/// </summary>
		internal static string[] Palettes { get { return palettes; } }
		
		/// <summary>
		/// Exposes the live dictionary and lists, not copies.
		/// </summary>
		internal static IDictionary<ChartType, List<ChartSubTypeOptions>> ChartSubTypes { get { return chartVisualizationOptions; } }
		
		#endregion

		#region Public Properties
		
		/// <summary>
		/// Same literal for every designer; no subclass overrides it.
		/// </summary>
		internal string DisabledChartTypeClassName {
			get { return "disabled"; }
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Show-top: when the type disallows it, both the checkbox and its text box are disabled;
		/// when allowed, only EnableShowTop is set true and the text box state is left to the form.
		/// Category and series limits only ever switch adding off, never back on. Example: Column
		/// allows 2 categories, so a form with 2 categories gets AllowAddingCategories = false,
		/// while 1 category leaves the flag untouched.
		/// </summary>
		internal static void ApplyChartTypeConstraints(IChartVisualEditorForm form)
		{
			var designer = designers[form.ChartType];

			if (!designer.AllowShowTop)
			{
				form.EnableShowTop = false;
				form.EnableTopTextBox = false;
			}
			else
			{
				form.EnableShowTop = true;
			}
			
			if (form.CategoriesCount >= designer.MaximumNumberOfCategories)
			{
				form.AllowAddingCategories = false;
			}
			
			if (form.SeriesCount >= designer.MaximumNumberOfSeries)
			{
				form.AllowAddingSeries = false;
			}
		}

		/// <summary>
		/// Returns true only when chartType differs from the current type and the form's content
		/// conflicts with the target. A conflict means more series or categories than the target
		/// allows, or show-top selected for a target that disallows it; the show-top clause reduces
		/// to !AllowShowTop &amp;&amp; ShowTopSelected. Example: target Column (1 series) with 2
		/// series gives true; with 1 series, 1 category and no show-top it gives false.
		/// </summary>
		internal static bool CanChangeToChartType(IChartVisualEditorForm form, ChartType chartType)
		{
			var designer = designers[chartType];

			return form.ChartType != chartType && (designer.MaximumNumberOfSeries < form.SeriesCount ||
				designer.MaximumNumberOfCategories < form.CategoriesCount || !designer.AllowShowTop &&
							(designer.AllowShowTop || form.ShowTopSelected));
		}

		/// <summary>
		/// One shared designer instance per chart type; designers hold no state, so sharing them
		/// across requests needs no locking.
		/// </summary>
		private static IDictionary<ChartType, ChartVisualEditor> CreateDesigners()
		{
			return new Dictionary<ChartType, ChartVisualEditor>()
			{
				{ ChartType.Column, new ColumnChartWebDesigner() },
				{ ChartType.Bars, new BarsChartWebDesigner() },
				{ ChartType.Area, new AreaChartWebDesigner() },
				{ ChartType.Line, new LineChartWebDesigner() },
				{ ChartType.Shape, new ShapeChartWebDesigner() }
			};
		}
		
		#endregion

		#region Public Virtual Properties

		/// <summary>
		/// Base defaults are show-top off, one series and one category; subclasses override only
		/// where they differ, so Shape keeps 1 series and 1 category.
		/// </summary>
		internal virtual bool AllowShowTop { get { return false; } }
		
		internal virtual int MaximumNumberOfSeries { get { return 1; } }
		
		internal virtual int MaximumNumberOfCategories { get { return 1; } }
		
		#endregion
	}
}
