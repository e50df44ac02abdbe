namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public partial class WorkflowDesignTimeRoles
	{
		protected global::System.Web.UI.WebControls.PlaceHolder RolesPlaceholder;
	}
}
