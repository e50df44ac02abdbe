namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public partial class GroupPropertiesControl
	{
		protected global::SelleZo.Sequence.Web.UI.DataManagerControl dmDataManager;

		protected global::System.Web.UI.WebControls.Label NameLabel;

		protected global::System.Web.UI.WebControls.TextBox NameTextBox;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator NameRequiredFieldValidator;

		protected global::System.Web.UI.WebControls.Label MailboxLabel;

		protected global::System.Web.UI.WebControls.TextBox MailboxTextBox;

		protected global::System.Web.UI.WebControls.Label CalendarLabel;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox CalendarComboBox;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsCalendars;

		protected global::System.Web.UI.WebControls.Label CostPerPersonLabel;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.NumericTextBox CostPerPersonTextBox;

		protected global::System.Web.UI.WebControls.Panel InheritFromParentPanel;

		protected global::System.Web.UI.WebControls.CheckBox InheritPermissionsCheckBox;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button SaveButton;

		protected global::System.Web.UI.HtmlControls.HtmlInputButton btnClose;
	}
}
