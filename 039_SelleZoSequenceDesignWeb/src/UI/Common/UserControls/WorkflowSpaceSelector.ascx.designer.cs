namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
	public partial class WorkflowSpaceSelector
	{
		protected global::System.Web.UI.WebControls.Panel WorkflowSelectorPanel;

		protected global::SelleZo.Rad.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;

		protected global::System.Web.UI.WebControls.Label AllWorkflowsLabel;

		protected global::SelleZo.Rad.Web.UI.RadListBox RadListBoxSource;

		protected global::System.Web.UI.WebControls.Label SelectedWorkflows;

		protected global::SelleZo.Rad.Web.UI.RadListBox RadListBoxDestination;
	}
}
