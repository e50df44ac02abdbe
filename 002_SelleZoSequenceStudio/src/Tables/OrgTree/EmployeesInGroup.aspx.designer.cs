namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public partial class EmployeesInGroup
	{
		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Grid EmployeesInGroupGrid;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.DataSource EmployeesInGroupDataSource;
	}
}
