namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public partial class ImportsListEditor
	{
		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ControlValidationSummary;

		protected global::System.Web.UI.WebControls.ListView ImportsListView;

		protected global::System.Web.UI.WebControls.LinkButton AddNewImportLinkButton;

		protected global::System.Web.UI.WebControls.TextBox DummyTextBox;
	}
}
