namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public partial class MoveGroupToGroup
	{
		protected global::SelleZo.Sequence.Studio.Controls.OrganizationTree organizationTree;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Button OkButton;

		protected global::System.Web.UI.HtmlControls.HtmlInputButton btnCancel;

		protected global::System.Web.UI.WebControls.HiddenField SelectedOrganizationIdHiddenField;
	}
}
