/*
 * Casts an expression to WorkflowVariableDictionary when Scope.Find locates a Workflow for it. It
 * then records that workflow's variable data source under typeof(DataSourceDefinition). Without a
 * workflow in scope, the expression passes through unchanged.
 */
using System;
using System.Linq.Expressions;

using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Collections;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// WorkflowVariableDictionaryExpressionNormalizerAttribute.
    /// </summary>
    internal sealed class WorkflowVariableDictionaryExpressionNormalizerAttribute : ExpressionNormalizerAttribute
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
                expression = Expression.Convert(expression, typeof(WorkflowVariableDictionary));
                // The key is the converted node, which is the one this method returns, not the
                // original expression.
                context.Scope.Add(expression, typeof(Data.DataSourceDefinition), workflow.Variables.DataSource);
            }

            return expression;
        }
    }
}
