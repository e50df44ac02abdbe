namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public partial class RoleAssignmentsEditor
	{
		protected global::System.Web.UI.UpdatePanel updatePanel;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.TabStrip Tabs;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.TabStripItem GroupsTab;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.TabStripItem UsersTab;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.TabStripItem GroupExpressionsTab;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.TabStripItem UserExpressionsTab;

		protected global::System.Web.UI.WebControls.MultiView AssignmentsView;

		protected global::System.Web.UI.WebControls.View GroupsStep;

		protected global::SelleZo.Sequence.Design.Web.UI.Security.GroupRoleAssignments GroupPickerControl;

		protected global::System.Web.UI.WebControls.View UsersStep;

		protected global::SelleZo.Sequence.Design.Web.UI.Security.UserRoleAssignments UserPickerControl;

		protected global::System.Web.UI.WebControls.View GroupExpressionsStep;

		protected global::SelleZo.Sequence.Design.Web.UI.Security.GroupExpressionRoleAssignments GroupExpressionsControl;

		protected global::System.Web.UI.WebControls.View UserExpressionsStep;

		protected global::SelleZo.Sequence.Design.Web.UI.Security.UserExpressionRoleAssignments UserExpressionsControl;

		protected global::System.Web.UI.WebControls.CustomValidator RoleAssignmentsCustomValidator;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary RoleAssignmentsValidationSummary;
	}
}
