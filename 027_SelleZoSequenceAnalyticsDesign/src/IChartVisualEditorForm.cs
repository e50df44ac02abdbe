/*
 * Chart visual editor form contract: settable toggles for adding categories, adding series and
 * show-top input, plus read-only counts and chart type.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IChartVisualEditorForm
    {
        bool AllowAddingCategories { get; set; }
        bool EnableTopTextBox { get; set; }
        bool AllowAddingSeries { get; set; }
        int CategoriesCount { get; }
        bool EnableShowTop { get; set; }
        int SeriesCount { get; }
        bool ShowTopSelected { get; }

        ChartType ChartType { get; }
    }
}
