namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class WorkflowVariablesEditor
	{
		protected global::System.Web.UI.WebControls.HiddenField VariablesHiddenField;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.TabStrip Tabs;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.TabStripItem localTab;

		protected global::SelleZo.Sequence.Design.Web.UI.WebControls.TabStripItem globalTab;

		protected global::System.Web.UI.WebControls.MultiView VariablesView;

		protected global::System.Web.UI.WebControls.View LocalVariablesView;

		protected global::SelleZo.Sequence.Design.Web.UI.LocalWorkflowVariablesEditor LocalWorkflowVariablesEditor;

		protected global::System.Web.UI.WebControls.View GlobalVariablesView;

		protected global::SelleZo.Sequence.Design.Web.UI.GlobalWorkflowVariablesEditor GlobalWorkflowVariablesEditor;

		protected global::System.Web.UI.WebControls.CustomValidator UniqueCaptionCustomValidator;

		protected global::System.Web.UI.WebControls.CustomValidator GlobalVariableDefinitionCustomValidator;
	}
}
