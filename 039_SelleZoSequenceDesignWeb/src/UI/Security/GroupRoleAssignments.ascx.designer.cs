namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public partial class GroupRoleAssignments
	{
		protected global::SelleZo.Sequence.Design.Web.UI.Obs.ObsGroupPicker GroupSearchTextBox;

		protected global::System.Web.UI.UpdatePanel updatePanel;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Grid GroupGrid;

		protected global::SelleZo.Sequence.Web.UI.DataManagerControlProxy dmManagerProxy;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.DataSource RolesDataSource;
	}
}
