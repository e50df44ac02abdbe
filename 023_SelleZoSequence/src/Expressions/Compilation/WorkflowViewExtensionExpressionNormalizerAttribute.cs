/*
 * Exposes a workflow's extensions. When a Workflow is found in scope for the expression, it
 * records the workflow as the IExtensibleWorkflowElement for that expression and returns the
 * expression cast to WorkflowExtensionViewDictionary.
 */
using System;
using System.Linq.Expressions;

using SelleZo.Sequence;
using SelleZo.Sequence.Collections;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// WorkflowViewExtensionExpressionNormalizerAttribute.
    /// </summary>
    internal class WorkflowViewExtensionExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        /// <summary>
        /// Normalizes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            Workflow workflow = context.Scope.Find(expression, typeof(Workflow)) as Workflow;

            if (workflow != null)
            {
                // The entry is added before the cast and keyed on the original, unconverted
                // expression, unlike the variable and statistics normalizers, which key on the
                // converted node.
                context.Scope.Add(expression, typeof(IExtensibleWorkflowElement), workflow);
                return Expression.Convert(expression, typeof(WorkflowExtensionViewDictionary));
            }

            return expression;
        }
    }
}
