namespace SelleZo.Sequence.Analytics.Design
{
	public partial class VisualEditorForm
	{
		protected global::System.Web.UI.WebControls.Panel VisualEditorFormPanel;

		protected global::System.Web.UI.WebControls.Label VisualNameLabel;

		protected global::System.Web.UI.WebControls.MultiView VisualTypeEditorMultiView;

		protected global::System.Web.UI.WebControls.View ChartVisualView;

		protected ChartVisualEditorForm ChartVisualEdiorForm;

		protected global::System.Web.UI.WebControls.View TabularVisualView;

		protected TabularVisualEditorForm TabularVisualEditorForm;

		protected global::System.Web.UI.WebControls.View GaugeVisualView;

		protected GaugeVisualEditorForm GaugeVisualEditorForm;
	}
}
