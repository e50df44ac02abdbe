namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public partial class ObjectsTreeCtrl
	{
		protected global::System.Web.UI.WebControls.TreeView treeDeploymentElements;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox cmbUTCMBs;

		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox cmbExtrenalFiles;
	}
}
