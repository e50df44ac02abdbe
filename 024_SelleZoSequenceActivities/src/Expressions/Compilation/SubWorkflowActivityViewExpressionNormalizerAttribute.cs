using System.Linq.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Activities.Expressions.Compilation
{
    /// <summary>
    /// Represents a normalizer that adds the sub-workflow of a sub-workflow activity to the expression scope.
    /// </summary>
    internal sealed class SubWorkflowActivityViewExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        /// <summary>
        /// Adds the referenced sub-workflow to the scope as the Workflow for this expression, so
        /// later parsing resolves members against it. Other activities leave the scope unchanged,
        /// and the expression itself is always returned unchanged.
        /// </summary>
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            SubWorkflowActivity subFlowActivity = (context.Scope.Find(expression, typeof(Activity)) as SubWorkflowActivity);

            if (subFlowActivity != null)
            {
                context.Scope.Add(expression, typeof(Workflow), subFlowActivity.SubWorkflowRef.Workflow);
            }

            return expression;
        }
    }
}
