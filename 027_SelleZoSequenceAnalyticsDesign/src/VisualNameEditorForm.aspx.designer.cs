namespace SelleZo.Sequence.Analytics.Design
{
	public partial class VisualNameEditorForm
	{
		protected global::System.Web.UI.WebControls.Label VisualNameLabel;

		protected global::SelleZo.Rad.Web.UI.RadTextBox VisualNameRadTextBox;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator VisualNameRequiredValidator;

		protected global::System.Web.UI.WebControls.CustomValidator UniqueVisualNameValidator;

		protected global::System.Web.UI.WebControls.CustomValidator VisualNameMaxLengthValidator;

		protected global::System.Web.UI.WebControls.CustomValidator VisualNameRegExCustomValidator;
	}
}
