using System;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// RuntimeExpressionActivityExpressionNormalizerAttribute.
    /// </summary>
    internal sealed class RuntimeExpressionActivityExpressionNormalizerAttribute : ActivityExpressionNormalizerAttribute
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
                // The workflow is registered first so that base normalization and anything nested
                // under the activity can find it.
                context.Scope.Add(expression, typeof(Workflow), workflowView == null ? null : workflowView.Workflow);
            }

            // The base class performs the activity convert and records the activity itself.
            return base.Normalize(expression, context);
        }

        /// <summary>
        /// Gets the activity.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        protected override ActivityView GetActivity(Expression expression, ExpressionParseContext context)
        {
            RuntimeExpression rt = context.RuntimeExpr;
            // A missing runtime expression yields null, which makes the base normalizer skip the
            // activity step.
            return rt == null ? null : rt.ActivityInstance;
        }
    }
}
