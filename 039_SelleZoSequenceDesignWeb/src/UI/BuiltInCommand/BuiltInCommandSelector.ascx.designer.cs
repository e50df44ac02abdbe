namespace SelleZo.Sequence.Design.Web.UI.BuiltInCommand
{
	public partial class BuiltInCommandSelector
	{
		protected global::System.Web.UI.WebControls.Label CommandCategoryLabel;

		protected global::System.Web.UI.WebControls.DropDownList CommandCategoriesDropDownList;

		protected global::System.Web.UI.UpdatePanel CommandsListUpdatePanel;

		protected global::System.Web.UI.WebControls.Label CommandsLabel;

		protected global::System.Web.UI.WebControls.ListBox CommandsListBox;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator CommandRequiredValidator;

		protected global::System.Web.UI.WebControls.Label CommandNameHeaderLabel;

		protected global::System.Web.UI.WebControls.Label CommandNameLabel;

		protected global::System.Web.UI.WebControls.Label CommandDescriptionHeaderLabel;

		protected global::System.Web.UI.WebControls.Label CommandDescriptionLabel;
	}
}
