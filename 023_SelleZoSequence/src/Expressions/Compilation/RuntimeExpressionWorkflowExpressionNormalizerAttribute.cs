/*
 * Records the current workflow instance's Workflow in the parse scope under typeof(Workflow) for
 * this expression, so later normalizers can find it with Scope.Find. The expression itself is
 * returned unchanged.
 */
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// RuntimeExpressionWorkflowExpressionNormalizerAttribute.
    /// </summary>
    internal sealed class RuntimeExpressionWorkflowExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        /// <summary>
        /// Normalizes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            RuntimeExpression rt = context.RuntimeExpr;

            if (rt != null)
            {
                WorkflowView workflowView = rt.WorkflowInstance;
                // With no workflow instance, a null entry is still stored rather than skipped.
                context.Scope.Add(expression, typeof(Workflow), workflowView == null ? null : workflowView.Workflow);
            }

            return expression;
        }
    }
}
