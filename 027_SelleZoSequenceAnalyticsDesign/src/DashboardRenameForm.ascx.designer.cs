namespace SelleZo.Sequence.Analytics.Design
{
	public partial class DashboardRenameForm
	{
		protected global::System.Web.UI.WebControls.TextBox DashboardNameTextBox;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator DashboardNameRequiredFieldValidator;

		protected global::System.Web.UI.WebControls.CustomValidator DashboardNameUniqueValidator;

		protected global::System.Web.UI.WebControls.CustomValidator DashboardNameRegExValidator;

		protected global::System.Web.UI.WebControls.Label Label1;
	}
}
