namespace SelleZo.Sequence.Analytics.Design
{
	public partial class TabularVisualEditorForm
	{
		protected VisualNameEditorForm VisualNameEditor;

		protected global::System.Web.UI.WebControls.Label SeriesFieldsLabel;

		protected global::System.Web.UI.WebControls.Repeater SeriesFieldsRepeater;

		protected global::System.Web.UI.WebControls.LinkButton AddDataFieldLinkButton;

		protected global::System.Web.UI.WebControls.Image AddFieldImage;

		protected global::SelleZo.Rad.Web.UI.RadComboBox KpiToApplyComboBox;

		protected global::SelleZo.Rad.Web.UI.RadComboBox FilterToApplyComboBox;
	}
}
