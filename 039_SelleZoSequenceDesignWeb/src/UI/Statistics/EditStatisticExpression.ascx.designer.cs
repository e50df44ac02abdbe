namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    public partial class EditStatisticExpression
    {
        protected global::SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionBuilder workflowExpressionBuilder;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdOldExpression;

        protected global::System.Web.UI.WebControls.ValidationSummary validationSummary;

        protected global::System.Web.UI.WebControls.Label lblSuccess;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExprErr;
    }
}
