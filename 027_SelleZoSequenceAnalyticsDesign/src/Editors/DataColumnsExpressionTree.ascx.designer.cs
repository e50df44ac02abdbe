namespace SelleZo.Sequence.Analytics.Design.Editors
{
	public partial class DataColumnsExpressionTree
	{
		protected global::System.Web.UI.UpdatePanel ExpressionTreeUpdatePanel;
		protected global::SelleZo.Rad.Web.UI.RadComboBox WorkflowComboBox;
		protected global::SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTreeView ExpressionTreeView;
		protected global::System.Web.UI.WebControls.HiddenField ExpressionSelectedField;
	}
}
